/*
 * Runs the subtitle editor's main window: it sets up BackgroundWorker instances for loading a
 * directory, querying and saving, seeds the built-in regex queries, and handles routed commands
 * that open, save, rename, edit and search subtitle files. CanExecute handlers mostly check
 * MasterList.UiIsFree and then the selection in SrtFileViewer, SubtitleItemViewer or MainTree, and
 * Executed handlers wrap their work in SetUiAsBusy and SetUiAsFree. Selecting a browser tree node
 * stores a query on MasterList, DoTheFileQuery runs it on the query worker, and completion copies
 * the matches into FileMatches. Selecting a file then fills ItemMatches. Commands that start a
 * worker stay busy until its RunWorkerCompleted handler frees the UI.
 */
namespace SubHubWpf
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
	using SubHubWpf.Support;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Taken when Cmd_OpenAllInDir starts the load worker and read only in
        /// BackgroundLoad_RunWorkerCompleted, to show the elapsed time when the DebugShowLoadStats
        /// setting is on.
        /// </summary>
        private System.DateTime _BackgroundWorker_Load_StartTime;
        /// <summary>
        /// Worker that scans a chosen directory and loads its .srt files off the UI thread. It is
        /// created in Window_Loaded, so the open commands must not run before the window has
        /// loaded.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _BackgroundWorker_Load;
        /// <summary>
        /// Helper threads still loading subtitles in multithreaded mode. Both the polling loop in
        /// BackgroundLoad_DoWork_LoadSrtData and the helpers' completion handler touch it, so every
        /// access is made under a lock on the list itself.
        /// </summary>
        private List<BackgroundLoadHelperThread> _BackgroundWorker_Load_ThreadList;
        /// <summary>
        /// Worker that runs MasterList.PerformQuery. DoTheFileQuery is its only starter, and its
        /// completion handler is what frees the UI after a query.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _BackgroundWorker_Query;
        private System.DateTime _BackgroundWorker_Query_StartTime;
        /// <summary>
        /// Worker that saves a list of subtitles handed over by Cmd_Save or Cmd_SaveAll, reporting
        /// per-file progress to the status bar.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _BackgroundWorker_Save;
        private System.DateTime _BackgroundWorker_Save_StartTime;
        /// <summary>
        /// The header that was last sorted on and the direction used. A second click on the same
        /// header reverses the direction, and the stored header is also where the arrow template is
        /// cleared when another column takes over.
        /// </summary>
        private GridViewColumnHeader _SrtFileViewer_LastHeaderClicked;
        private ListSortDirection _SrtFileViewer_LastDirection;
        /// <summary>
        /// Same pair of sort fields as above, kept separately for the subtitle item list so the two
        /// lists sort independently.
        /// </summary>
        private GridViewColumnHeader _SubtitleItemViewer_LastHeaderClicked;
        private ListSortDirection _SubtitleItemViewer_LastDirection;

		/// <summary>
		/// Holds all loaded subtitles, the browser trees, query settings and result lists. It is
		/// the window's DataContext, so XAML bindings resolve against it rather than against the
		/// window.
		/// </summary>
		public MainWindowMasterList MasterList { get; set; } = new MainWindowMasterList();
		
        public MainWindow()
        {
            this.InitializeComponent();
            // Set after InitializeComponent so the named controls exist before bindings start
            // resolving against MasterList.
            this.DataContext = this.MasterList;
        }

        /// <summary>
        /// Builds the workers, applies the initial column sorts, seeds the regex query tree and
        /// then opens any .srt files passed in as activation data. The UI is held busy for the
        /// whole sequence, so no command can start a worker before the workers exist.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Marks the UI busy first so that every command whose CanExecute checks IsUiFree stays
            // disabled while setup runs.
            this.SetUiAsBusy();

            this._BackgroundWorker_Load = new System.ComponentModel.BackgroundWorker();
            // ReportProgress throws an InvalidOperationException unless WorkerReportsProgress is
            // true, and the load DoWork reports progress on every step.
            this._BackgroundWorker_Load.WorkerReportsProgress = true;
            this._BackgroundWorker_Load.DoWork += this.BackgroundLoad_DoWork;
            this._BackgroundWorker_Load.RunWorkerCompleted += this.BackgroundLoad_RunWorkerCompleted;
            this._BackgroundWorker_Load.ProgressChanged += this.BackgroundLoad_ProgressChanged;
            // Starts empty. In multithreaded loading, the DoWork loop waits until the helper
            // threads have removed themselves from this list again.
            this._BackgroundWorker_Load_ThreadList = new List<BackgroundLoadHelperThread>();

            // The query worker also reports progress, but its ProgressChanged handler does nothing
            // with it.
            this._BackgroundWorker_Query = new System.ComponentModel.BackgroundWorker();
            this._BackgroundWorker_Query.WorkerReportsProgress = true;
            this._BackgroundWorker_Query.DoWork += this.BackgroundQuery_DoWork;
            this._BackgroundWorker_Query.RunWorkerCompleted += this.BackgroundQuery_RunWorkerCompleted;
            this._BackgroundWorker_Query.ProgressChanged += this.BackgroundQuery_ProgressChanged;

            // The save worker's progress drives the same status bar as loading, through
            // BackgroundSave_ProgressChanged.
            this._BackgroundWorker_Save = new System.ComponentModel.BackgroundWorker();
            this._BackgroundWorker_Save.WorkerReportsProgress = true;
            this._BackgroundWorker_Save.DoWork += this.BackgroundSave_DoWork;
            this._BackgroundWorker_Save.RunWorkerCompleted += this.BackgroundSave_RunWorkerCompleted;
            this._BackgroundWorker_Save.ProgressChanged += this.BackgroundSave_ProgressChanged;
            

            MasterList.FillUniqueLists();

            // Both viewers get a default sort before any data arrives, so the arrow template and
            // SortDescriptions are already in place when the first results appear.
            this.SrtFileViewer_SetInitialSort();
            this.SubtitleItemViewer_SetInitialSort();

            // Built-in capitalization checks. Within each call the arguments line up with the
            // RegexQuery constructor used in Cmd_RegexQueryDuplicate: category, name, pattern,
            // scope, culture-invariant flag, ignore-case flag, multiline flag, replacement and a
            // final flag. That final flag is true here, whereas queries created in
            // Cmd_RegexQueryAdd pass false. In this first pattern two lowercase letters followed
            // by an uppercase one get a space, so "goodMorning" matches "odM" and becomes "good
            // Morning".
            MasterList.AddRegexQueryToList("Capitalization", "zzZ", @"(?<W1>\p{Ll}\p{Ll})(?<W2>\p{Lu})", RegexQueryScope.TextWithoutCodes, true, false, false, "${W1} ${W2}", true);
            // The following capitalization patterns have no replacement text; they match
            // mixed-case runs such as "THe" (ZZz) or "aBc" (zZz) so they can be found.
            MasterList.AddRegexQueryToList("Capitalization", "ZZz", @"\p{Lu}\p{Lu}\p{Ll}", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            MasterList.AddRegexQueryToList("Capitalization", "ZzZ", @"\p{Lu}\p{Ll}\p{Lu}", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            MasterList.AddRegexQueryToList("Capitalization", "zZz", @"\p{Ll}\p{Lu}\p{Ll}", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            // Matches a lowercase letter, a hyphen and an uppercase letter, as in "x-Ray".
            MasterList.AddRegexQueryToList("Capitalization", "z-Z", @"\p{Ll}-\p{Lu}", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);


            // Joins digits split by one space: "1 0" in "Room 1 0" becomes "10", giving "Room 10".
            MasterList.AddRegexQueryToList("Number", "8 8", "(?<N1>[0-9]) (?<N2>[0-9])", RegexQueryScope.TextWithoutCodes, true, false, false, "${N1}${N2}", true);
            // Separates a letter from a following digit: "Track9" matches "k9" and becomes "Track
            // 9". The next query does the reverse case, so "9th" matches "9t" and becomes "9 th".
            MasterList.AddRegexQueryToList("Number", "x8", @"(?<L>[\p{Ll}\p{Lu}])(?<N>[0-9])", RegexQueryScope.TextWithoutCodes, true, false, false, "${L} ${N}", true);
            MasterList.AddRegexQueryToList("Number", "8x", @"(?<N>[0-9])(?<L>[\p{Ll}\p{Lu}])", RegexQueryScope.TextWithoutCodes, true, false, false, "${N} ${L}", true);

            // Find-only punctuation checks: a period squeezed between a letter and a digit, or
            // between two letters, as in "end.Then".
            MasterList.AddRegexQueryToList("Punctuation", "x.8", @"[\p{Ll}\p{Lu}]\.[0-9]", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            MasterList.AddRegexQueryToList("Punctuation", "x.x", @"[\p{Ll}\p{Lu}]\.[\p{Ll}\p{Lu}]", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            // Matches a letter, a period, an optional space, a letter and then one of ?, ! or :,
            // for example "a. b?".
            MasterList.AddRegexQueryToList("Punctuation", "x.x?!:", @"[\p{Ll}\p{Lu}]\. ?[\p{Ll}\p{Lu}][\?!:]", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            // Matches three uppercase letters each followed by a period, with optional spaces
            // between, such as "U.S.A" or "U. S. A". The next query allows letters of either case.
            MasterList.AddRegexQueryToList("Punctuation", "Z.Z.Z", @"\p{Lu}\.( )?\p{Lu}\.( )?\p{Lu}", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            MasterList.AddRegexQueryToList("Punctuation", "x.x.x", @"[\p{Ll}\p{Lu}]\. ?[\p{Ll}\p{Lu}]\. ?[\p{Ll}\p{Lu}]", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            // Adds a space after an apostrophe that sits between exactly two letters and three
            // letters: "ab'cde" becomes "ab' cde".
            MasterList.AddRegexQueryToList("Punctuation", "xx'xxx", @"(?<W1>[\p{Ll}\p{Lu}]{2})'(?<W2>[\p{Ll}\p{Lu}]{3})", RegexQueryScope.TextWithoutCodes, true, false, false, "${W1}' ${W2}", true);
            // Replaces "?." with "?". The reverse order ".?" has no replacement and is only
            // matched.
            MasterList.AddRegexQueryToList("Punctuation", "?.", @"\?\.", RegexQueryScope.TextWithoutCodes, true, false, false, "?", true);
            MasterList.AddRegexQueryToList("Punctuation", ".?", @"\.\?", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            // Scope here is Text rather than TextWithoutCodes. Two or more dots joined directly to
            // a letter or digit on each side get a space after them: "wait..what" becomes "wait..
            // what", while a single period is left alone because of the {2,} quantifier.
            MasterList.AddRegexQueryToList("Punctuation", "x...x", @"(?<Start>[\p{Ll}\p{Lu}0-9])(?<Dots>\.{2,})(?<End>[\p{Ll}\p{Lu}0-9])", RegexQueryScope.Text, true, false, false, "${Start}${Dots} ${End}", true);
            // Joins two capitals separated by a space, so "U S" becomes "US". The next query turns
            // "U. S." into "U.S." and the one after that turns "A- B" into "A-B".
            MasterList.AddRegexQueryToList("Punctuation", "Z Z", @"(?<L1>\p{Lu}) (?<L2>\p{Lu})", RegexQueryScope.TextWithoutCodes, true, false, false, "${L1}${L2}", true);
            MasterList.AddRegexQueryToList("Punctuation", "Z. Z.", @"(?<L1>\p{Lu})\. (?<L2>\p{Lu})\.", RegexQueryScope.TextWithoutCodes, true, false, false, "${L1}.${L2}.", true);
            MasterList.AddRegexQueryToList("Punctuation", "Z- Z", @"(?<L1>\p{Lu})- (?<L2>\p{Lu})", RegexQueryScope.TextWithoutCodes, true, false, false, "${L1}-${L2}", true);
            

            // \P{IsBasicLatin} matches any character outside U+0000 to U+007F, so accented letters
            // and the note symbols matched below are all reported by this query too.
            MasterList.AddRegexQueryToList("Special Characters", "Non-Basic Latin Characters", @"\P{IsBasicLatin}", RegexQueryScope.Text, true, false, false, string.Empty, true);
            
            MasterList.AddRegexQueryToList("Special Characters", "♪", "♪", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            MasterList.AddRegexQueryToList("Special Characters", "♫", @"♫", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            // Removes the space between two eighth notes: "♪ ♪" becomes "♪♪".
            MasterList.AddRegexQueryToList("Special Characters", "♪ ♪", "♪ ♪", RegexQueryScope.TextWithoutCodes, true, false, false, "♪♪", true);
            // Drops formatting tags wrapped around a lone note and its spaces: "<i> ♪ </i>"
            // becomes " ♪ ", keeping the spaces captured in the Note group.
            MasterList.AddRegexQueryToList("Special Characters", "♪♫ with Spaces", @"</?[ibu]>(?<Note> ?[♪♫] ?)</?[ibu]>", RegexQueryScope.Text, true, false, false, "${Note}", true);
            // Two or more consecutive ♪ are collapsed into a single ♫.
            MasterList.AddRegexQueryToList("Special Characters", "♪♪+", "♪{2,}", RegexQueryScope.TextWithoutCodes, true, false, false, "♫", true);
            // Puts a space between a note and an opening bracket: "♪[music]" becomes "♪ [music]".
            MasterList.AddRegexQueryToList("Special Characters", "♪[ or ♫[", @"(?<Note>[♪♫])\[", RegexQueryScope.TextWithoutCodes, true, false, false, "${Note} [", true);
            // This query and the next use the same pattern, "♫<i>[", and differ only in the
            // replacement, so the user picks one of two layouts: "<i>♫ [" or "♫ [<i>".
            MasterList.AddRegexQueryToList("Special Characters", @"♫<i>[ without Title", @"♫<i>\[", RegexQueryScope.Text, true, false, false, "<i>♫ [", true);
            MasterList.AddRegexQueryToList("Special Characters", @"♫<i>[ with Title", @"♫<i>\[", RegexQueryScope.Text, true, false, false, "♫ [<i>", true);
            // A note directly followed by one or more periods, with an optional trailing space, is
            // rewritten as note, space, periods: "♪..." becomes "♪ ...".
            MasterList.AddRegexQueryToList("Special Characters", "♪. or ♫.", @"(?<Note>[♪♫])(?<Dots>\.{1,}) ?", RegexQueryScope.TextWithoutCodes, true, false, false, "${Note} ${Dots}", true);
            // Inserts a space after a note when the next character is not "<", whitespace or "[":
            // "♪la" becomes "♪ la".
            MasterList.AddRegexQueryToList("Special Characters", "♪x or ♫x", @"(?<Note>[♪♫])(?<Text>[^<\s\[])", RegexQueryScope.TextWithoutCodes, true, false, false, "${Note} ${Text}", true);
            // Inserts a space before a note that follows a letter, digit or apostrophe: "la♪"
            // becomes "la ♪".
            MasterList.AddRegexQueryToList("Special Characters", "x♪ or x♫", @"(?<Text>[\p{Lu}\p{Ll}0-9'])(?<Note>[♪♫])", RegexQueryScope.TextWithoutCodes, true, false, false, "${Text} ${Note}", true);
            // The multiline flag is true here and in every other query whose pattern is anchored
            // with ^ or $, and false everywhere else, so these anchors work per line within a
            // multi-line item. This one moves a tag at line start in front of the note: "♪ <i>La"
            // becomes "<i>♪ La".
            MasterList.AddRegexQueryToList("Special Characters", "¶♪< or ¶♫<", @"^(?<Note>[♪♫]) ?(?<Tag><(/)?[ibu]>)", RegexQueryScope.Text, true, false, true, "${Tag}${Note} ", true);
            // Mirror of the previous query at line end: "la</i> ♪" becomes "la ♪</i>".
            MasterList.AddRegexQueryToList("Special Characters", ">♪¶ or >♫¶", @"(?<Tag></?[ibu]>) ?(?<Note>[♪♫])$", RegexQueryScope.Text, true, false, true, " ${Note}${Tag}", true);

            // Parentheses are swapped for square brackets, one character per query: "(" becomes
            // "[" here and ")" becomes "]" in the next.
            MasterList.AddRegexQueryToList("Special Characters", "( to [", @"\(", RegexQueryScope.TextWithoutCodes, true, false, false, "[", true);
            MasterList.AddRegexQueryToList("Special Characters", ") to ]", @"\)", RegexQueryScope.TextWithoutCodes, true, false, false, "]", true);
            // A double dash, with or without a space between the dashes, becomes an ellipsis:
            // "wait - - no" becomes "wait ... no".
            MasterList.AddRegexQueryToList("Special Characters", "--", @"- ?-", RegexQueryScope.TextWithoutCodes, true, false, false, "...", true);
            MasterList.AddRegexQueryToList("Special Characters", "_", "_", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            // Joins a dollar sign to the digit after it, "$ 5" becoming "$5". The next query joins
            // a digit to a following percent sign, "5 %" becoming "5%".
            MasterList.AddRegexQueryToList("Special Characters", "$ 8", @"(?<Symbol>\$) (?<Number>[0-9])", RegexQueryScope.TextWithoutCodes, true, false, false, "${Symbol}${Number}", true);
            MasterList.AddRegexQueryToList("Special Characters", "8 %", @"(?<Number>[0-9]) %", RegexQueryScope.TextWithoutCodes, true, false, false, "${Number}%", true);
            MasterList.AddRegexQueryToList("Special Characters", "Curly Single Quotes", "\u2019", RegexQueryScope.TextWithoutCodes, true, false, false, "'", true);
			MasterList.AddRegexQueryToList("Special Characters", "Curly Double Quotes", "[\u201d\u201c]", RegexQueryScope.TextWithoutCodes, true, false, false, "\"", true);
            // Find-only: two quote characters, single or double, with at most one space between
            // them.
            MasterList.AddRegexQueryToList("Special Characters", "Multiple Quotes", @"[""'] ?[""']", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            // Find-only: H, h, O or o followed by an optional hyphen and the digit 2, as in "H2O"
            // or "O-2".
            MasterList.AddRegexQueryToList("Special Characters", "Chemical Subscripts", @"[HhOo]-?2", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            // Find-only: digit, optional space, "/" or lowercase "l", optional space, digit, so
            // both "1/2" and "1 l 2" match.
            MasterList.AddRegexQueryToList("Special Characters", "Fractions", @"[0-9] ?[/l] ?[0-9]", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);

            // Replaces a lowercase "l" standing alone between separators with "I": " l " becomes "
            // I ". The Start and Stop groups are put back so the surrounding characters are kept.
            MasterList.AddRegexQueryToList("Common Problems", "l to I", @"(?<Start>[-\.\s])l(?<Stop>['-\.\s])", RegexQueryScope.TextWithoutCodes, true, false, false, "${Start}I${Stop}", true);
            // At the start of a line, "l" followed by a hyphen, period or whitespace becomes "I":
            // "l-I" becomes "I-I".
            MasterList.AddRegexQueryToList("Common Problems", "¶l-", @"^l(?<Stuff>[-\.\s])", RegexQueryScope.TextWithoutCodes, true, false, true, "I${Stuff}", true);
            MasterList.AddRegexQueryToList("Common Problems", "¶I-l", @"^I-l", RegexQueryScope.TextWithoutCodes, true, false, true, "I-I", true);
            MasterList.AddRegexQueryToList("Common Problems", "¶- l", @"^- (?<Tag><[ibu]>)l(?<Following>[ 'stfn\.])", RegexQueryScope.Text, true, false, true, "- ${Tag}I${Following}", true);
            MasterList.AddRegexQueryToList("Common Problems", "¶lx", @"^l(?<Following>[ 'stfn\.])", RegexQueryScope.TextWithoutCodes, true, false, true, "I${Following}", true);
            // Joins a hyphen to the word after it when a letter or digit comes before the hyphen:
            // "well- known" becomes "well-known".
            MasterList.AddRegexQueryToList("Common Problems", "x- x", @"(?<T1>[\p{Ll}\p{Lu}0-9])- (?<T2>[\p{Ll}\p{Lu}0-9])", RegexQueryScope.TextWithoutCodes, true, false, false, "${T1}-${T2}", true);
            // Find-only: a single non-space character, with optional spaces, between two tag
            // brackets, such as "> x <".
            MasterList.AddRegexQueryToList("Common Problems", ">x<", @"> ?\S ?<", RegexQueryScope.Text, true, false, false, string.Empty, true);
            // Find-only: a tag sitting directly between two letters or digits, as in "a<i>b".
            MasterList.AddRegexQueryToList("Common Problems", "x<i>x", @"[\p{Ll}\p{Lu}0-9]</?[ibu]>[\p{Ll}\p{Lu}0-9]", RegexQueryScope.Text, true, false, false, string.Empty, true);
            MasterList.AddRegexQueryToList("Common Problems", "x\"x", @"[\p{Lu}\p{Ll}0-9\p{P}]""[\p{Lu}\p{Ll}0-9]", RegexQueryScope.TextWithoutCodes, true, false, false, string.Empty, true);
            // Drops the space after leading periods: "... so" at line start becomes "...so".
            MasterList.AddRegexQueryToList("Common Problems", "¶... x", @"^(?<D>\.+) ", RegexQueryScope.TextWithoutCodes, true, false, true, "${D}", true);
            // Adds a space after a leading dialogue dash: "-Hello" becomes "- Hello". The class
            // lists which characters may follow the dash for the query to fire.
            MasterList.AddRegexQueryToList("Common Problems", "¶-x", @"^-(?<Text>[\p{Ll}\p{Lu}0-9\.""'\[♪♫\$<¿¡])", RegexQueryScope.Text, true, false, true, "- ${Text}", true);
            // Moves a dash that follows an opening tag at line start in front of the tag:
            // "<i>-Hello" becomes "- <i>Hello".
            MasterList.AddRegexQueryToList("Common Problems", @"¶<i>-x", @"^(?<Tag><[ibu]>)[-]( )?(?<Text>[\p{Ll}\p{Lu}0-9\.\(""'\[♪♫\$<¿¡])", RegexQueryScope.Text, true, false, true, "- ${Tag}${Text}", true);
            // Unwraps a single punctuation mark or space that sits between two tags: "<i>,</i>"
            // becomes ",".
            MasterList.AddRegexQueryToList("Common Problems", "Punctuation in Italics", @"</?[ibu]>(?<Punct>[\p{P} ])</?[ibu]>", RegexQueryScope.Text, true, false, false, "${Punct}", true);
            // Find-only: tags around a run of only dashes, spaces, periods, commas or quotes, such
            // as "<i>'</i>".
            MasterList.AddRegexQueryToList("Common Problems", "<i>'</i>", @"</?[ibu]>[- \.,'\""]{1,}</?[ibu]>", RegexQueryScope.Text, true, false, false, string.Empty, true);
            // Keeps only the dots and their spaces from between two tags: "<i>...</i>" becomes
            // "...".
            MasterList.AddRegexQueryToList("Common Problems", "<i>...</i>", @"(?<OpeningTag></?[ibu]>)(?<Dots> ?\.{1,} ?)(?<ClosingTag></?[ibu]>)", RegexQueryScope.Text, true, false, false, "${Dots}", true);
            // Removes the space after a leading ellipsis inside a tag: "<i>... so" becomes
            // "<i>...so".
            MasterList.AddRegexQueryToList("Common Problems", "<i>...", @"(?<Tag><[ibu]>)\.\.\. (?<Text>[\p{Ll}\p{Lu}0-9])", RegexQueryScope.Text, true, false, false, "${Tag}...${Text}", true);
            // Moves trailing dots inside the closing tag at line end: "</i>..." becomes "...</i>".
            MasterList.AddRegexQueryToList("Common Problems", "</i>...¶", @"(?<Tag></[ibu]>)(?<Dots>\.{2,})$", RegexQueryScope.Text, true, false, true, "${Dots}${Tag}", true);
            // Joins an ordinal suffix to its number: "1 st" becomes "1st". The \b stops a longer
            // word such as "1 stop" from matching.
            MasterList.AddRegexQueryToList("Common Problems", "1 st, 2 nd, 3 rd, etc.", @"(?<Number>[0-9]) (?<Word>(st|nd|rd|th))\b", RegexQueryScope.TextWithoutCodes, true, false, false, "${Number}${Word}", true);
            // A dash at the end of a line, with an optional space before it, becomes an ellipsis:
            // "and then -" becomes "and then...".
            MasterList.AddRegexQueryToList("Common Problems", "Lines Ending with Dash", @" ?-$", RegexQueryScope.Text, true, false, true, "...", true);
            // Inserts a space after "TV" when the next character is outside the listed separators:
            // "TVshow" becomes "TV show".
            MasterList.AddRegexQueryToList("Common Problems", "TVx", @"TV(?<Stuff>[^ :\?\.,!\])'-<\s""])", RegexQueryScope.Text, true, false, false, "TV ${Stuff}", true);
            MasterList.AddRegexQueryToList("Common Problems", "lan to Ian", @"(?<T1>[\b' ,""])lan(?<T2>[\b:' ,""\?!\.])", RegexQueryScope.TextWithoutCodes, true, false, false, "${T1}Ian${T2}", true);
            // Adds a space after a comma, colon, exclamation mark or question mark that is glued
            // to a letter: "yes,no" becomes "yes, no".
            MasterList.AddRegexQueryToList("Common Problems", ",x", @"(?<Punct>[,:!\?])(?<Letter>[\p{Ll}\p{Lu}])", RegexQueryScope.TextWithoutCodes, true, false, false, "${Punct} ${Letter}", true);
            // Removes the space after Spanish opening marks: "¿ Qué" becomes "¿Qué".
            MasterList.AddRegexQueryToList("Common Problems", "¿¡ x", @"(?<Punct>[¿¡]) (?<Text>[\p{Ll}\p{Lu}0-9])", RegexQueryScope.TextWithoutCodes, true, false, false, "${Punct}${Text}", true);
            // Strips spaces at line start, keeping an optional tag before them: "<i>  Hi" becomes
            // "<i>Hi". The next query strips spaces at line end, keeping a closing tag, so "Hi
            // </i>" becomes "Hi</i>".
            MasterList.AddRegexQueryToList("Common Problems", "Leading Spaces", @"^((?<Tag></?[ibu]>))? +(?<T>.)", RegexQueryScope.Text, true, false, true, "${Tag}${T}", true);
            MasterList.AddRegexQueryToList("Common Problems", "Trailing Spaces", @"(?<T>[^ ]) +((?<Tag></?[ibu]>))?$", RegexQueryScope.Text, true, false, true, "${T}${Tag}", true);
            // Matches a single character between two spaces unless it is I, A, a, a punctuation
            // mark, a digit or a note, so " x " in "a x b" is reported.
            MasterList.AddRegexQueryToList("Common Problems", "Lonely Letter", @" [^IAa\p{P}0-9♪♫] ", RegexQueryScope.TextWithoutCodes, true, false, false, "", true);
			
            // Activation data is read only when both the activation arguments and their data are
            // non-null; each entry is treated as a file path.
            if(AppDomain.CurrentDomain.SetupInformation.ActivationArguments != null)
            {
            	if(AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData != null)
            	{
            		foreach(string filePath in AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData)
            		{
            			System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
            			// IndexOf on the extension with a case-insensitive comparison accepts
            			// ".srt" and ".SRT" alike. Paths whose extension lacks ".srt" are ignored,
            			// and so are paths that do not exist.
            			if(fileInfo.Extension.IndexOf(".srt", StringComparison.InvariantCultureIgnoreCase) >= 0)
            			{
            				if(fileInfo.Exists == true)
            				{
            					// Loads the file synchronously on the UI thread, unlike the
            					// directory load, and the returned subtitle supplies the directory
            					// used to find its tree node.
            					Subtitle subtitle = this.MasterList.UserLoadSubtitle(fileInfo.FullName);
            					
            					// When the file's directory has a node in the tree, selecting it
            					// queries that directory and its subdirectories, the same route
            					// the open commands take. No node means the file is loaded but the
            					// file list is not changed.
            					DirTreeNode dirTreeNode = this.MasterList.GetTreeNodeForDirPathOrNull(subtitle.ParentDirectoryName);
            					if(dirTreeNode != null)
            					{
            						this.BrowserItem_DirectoryWithSubs_SelectedHelper(dirTreeNode);
            					}
            				}
            			}
            		}
            	}
            }
            this.SetUiAsFree();
        }

        /// <summary>
        /// Settings are saved before the unsaved-changes prompt, so they are stored even when the
        /// user then cancels the close.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			SubHubWpf.Properties.Settings.Default.Save();

            // Only the count of modified subtitles matters; with none, the window closes without
            // asking.
            if (this.MasterList.CountModifiedSubtitles() > 0)
			{
				bool confirm = SubHubWpf.Support.ConfirmDialogBox.Show(this, "There are unsaved items. Are you sure you want to quit?", "Confirm Quit", "Quit");
                if (confirm == false)
                {
                    // Setting Cancel keeps the window open so the unsaved edits stay in memory.
                    e.Cancel = true;
                }
            }
        }
        
        /// <summary>
        /// Clearing UiIsFree and then calling CommandManager.InvalidateRequerySuggested makes WPF
        /// re-run every CanExecute handler at once, so commands disable without waiting for the
        /// next input event. SetUiAsFree below reverses this in the same two steps.
        /// </summary>
        private void SetUiAsBusy()
        {
            MasterList.UiIsFree = false;
            this.NotifyPropertyChanged_All();
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void SetUiAsFree()
        {
            MasterList.UiIsFree = true;
            this.NotifyPropertyChanged_All();
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private bool IsUiBusy
        {
            get { return !this.MasterList.UiIsFree; }
        }

        private bool IsUiFree
        {
            get { return this.MasterList.UiIsFree; }
        }

        #region Cmd_Open

        /// <summary>
        /// Opening is allowed whenever no other operation holds the UI.
        /// </summary>
        private void Cmd_Open_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsUiFree;
        }

        /// <summary>
        /// Opens one .srt file chosen in a dialog and selects its directory in the tree. Each
        /// return path calls SetUiAsFree, because the work runs on the UI thread and no worker is
        /// left to free it.
        /// </summary>
        private void Cmd_Open_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.SetUiAsBusy();

            string initialDir = string.Empty;
            // The last opened file directory is used as the dialog's start folder when one has
            // been stored; otherwise the user's Documents folder is used.
            if (Properties.Settings.Default.LastOpenedFileDir != string.Empty)
            {
                initialDir = Properties.Settings.Default.LastOpenedFileDir;
            }
            else
            {
                initialDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            string filePath = DialogHelper.OpenSrtFileDialog(initialDir);
            // A null or empty path means the dialog was cancelled.
            if (string.IsNullOrEmpty(filePath) == true)
            {
                this.SetUiAsFree();
                return;
            }
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Exists == false)
            {
                this.SetUiAsFree();
                return;
            }
            // The directory is stored before loading, so the next Open dialog starts there even if
            // loading this file fails.
            Properties.Settings.Default.LastOpenedFileDir = fileInfo.Directory.FullName;

            Subtitle subtitle = this.MasterList.UserLoadSubtitle(fileInfo.FullName);

            DirTreeNode dirTreeNode = this.MasterList.GetTreeNodeForDirPathOrNull(subtitle.ParentDirectoryName);
            if(dirTreeNode != null)
            {
                this.BrowserItem_DirectoryWithSubs_SelectedHelper(dirTreeNode);
            }

            this.SetUiAsFree();
        }

        #endregion

        #region Cmd_OpenWithAltEncoding

        private void Cmd_OpenWithAltEncoding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsUiFree;
        }

        /// <summary>
        /// Like Cmd_Open, but the dialog also lets the user choose an encoding. The dialog writes
        /// its choices into theParams, which is read only after it returns true.
        /// </summary>
        private void Cmd_OpenWithAltEncoding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.SetUiAsBusy();

            OpenWithAltEncodingDialogParams theParams = new OpenWithAltEncodingDialogParams();
            OpenWithAltEncoding dialog = new OpenWithAltEncoding(theParams);
            dialog.Owner = this;
            bool? result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool; both false and null count as a cancel.
            if ((result == false) || (result == null))
            {
                this.SetUiAsFree();
                return;
            }
            if (string.IsNullOrEmpty(theParams.FilePath) == true)
            {
                this.SetUiAsFree();
                return;
            }
            FileInfo fileInfo = new FileInfo(theParams.FilePath);
            if (fileInfo.Exists == false)
            {
                this.SetUiAsFree();
                return;
            }
            Properties.Settings.Default.LastOpenedFileDir = fileInfo.Directory.FullName;

            // The chosen Encoding is passed to UserLoadSubtitle rather than letting the file be
            // read with its default detection.
            Subtitle subtitle = this.MasterList.UserLoadSubtitle(fileInfo.FullName, theParams.DesiredEncoding.Encoding);

            DirTreeNode dirTreeNode = this.MasterList.GetTreeNodeForDirPathOrNull(subtitle.ParentDirectoryName);
            if (dirTreeNode != null)
            {
                this.BrowserItem_DirectoryWithSubs_SelectedHelper(dirTreeNode);
            }

            this.SetUiAsFree();
        }

        #endregion


        #region Cmd_OpenAllInDir

        private void Cmd_OpenAllInDir_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsUiFree;
        }

        /// <summary>
        /// Starts the asynchronous directory load. The UI stays busy after this method returns and
        /// is freed only in BackgroundLoad_RunWorkerCompleted, once the tree has been filled.
        /// </summary>
        private void Cmd_OpenAllInDir_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.SetUiAsBusy();

            string initialDir = string.Empty;
            // Uses LastOpenedDir, a separate setting from the single-file dialog's
            // LastOpenedFileDir.
            if (Properties.Settings.Default.LastOpenedDir != string.Empty)
            {
                initialDir = Properties.Settings.Default.LastOpenedDir;
            }
            else
            {
                initialDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            string dirPath = DialogHelper.ChooseFolderDialog(initialDir);
            if (string.IsNullOrEmpty(dirPath) == true)
            {
                this.SetUiAsFree();
                return;
            }
            DirectoryInfo theSelectedSrcDir = new DirectoryInfo(dirPath);
            if (theSelectedSrcDir.Exists == false)
            {
                this.SetUiAsFree();
                return;
            }
            this.StatusProgressBar_Show();
            // The bar starts indeterminate; BackgroundLoad_ProgressChanged replaces it with
            // determinate values once the worker knows its file counts.
            this.StatusProgressBar_SetToIndeterminate("Starting...");
            this._BackgroundWorker_Load_StartTime = System.DateTime.Now;
            Properties.Settings.Default.LastOpenedDir = theSelectedSrcDir.FullName;
            // The full path string is the worker argument, read back as e.Argument in
            // BackgroundLoad_DoWork.
            this._BackgroundWorker_Load.RunWorkerAsync(theSelectedSrcDir.FullName);
        }
        #endregion
		#region Cmd_Close
		/// <summary>
		/// Closing, reloading, exporting and changing the language need a free UI and at least one
		/// selected file; the checks run in that order so a missing control is detected before its
		/// selection is read.
		/// </summary>
		private void Cmd_Close_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItems.Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}
		/// <summary>
		/// Closes the selected subtitles after confirmation. On confirm, DoTheFileQuery takes over
		/// freeing the UI; on cancel, SetUiAsFree runs here instead.
		/// </summary>
		private void Cmd_Close_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			if (Support.ConfirmDialogBox.Show(this, "Do you really want to close the selected subtitles?\r\n\r\nAny unsaved changes will be lost.", "Confirm close", "Close") == true)
			{
				foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
				{					
					MasterList.RemoveSubtitle(s);
				}
				// The unique lists are rebuilt after the removals so that they no longer list
				// values from the closed subtitles.
				MasterList.FillUniqueLists();
				// Runs the query again so closed subtitles vanish from the file list. This call
				// also frees the UI when it completes, so it is not freed here.
				DoTheFileQuery();
				return;
			}
			this.SetUiAsFree();
		}
		#endregion
		#region Cmd_CloseDir
		private void Cmd_CloseDir_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.MainTree_TestIfSelectedItemIsDirTreeNode() == false)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}
		/// <summary>
		/// Removes the selected directory node and its children from MasterList and empties the
		/// file list, instead of running a new query, since the selected node no longer exists.
		/// </summary>
		private void Cmd_CloseDir_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();

			if (Support.ConfirmDialogBox.Show(this, "Do you really want to close the selected directory?\n\nAny unsaved changes will be lost.", "Confirm close", "Close") == true)
			{
				DirTreeNode theNodeToZap = this.MainTree_GetSelectedDirTreeNode();
				
				this.MasterList.RemoveDirTreeNodeAndChildren(theNodeToZap, true);
				
				this.MasterList.FillUniqueLists();
				
				// FileMatches may still hold subtitles from the removed directory, so it is
				// emptied.
				this.MasterList.FileMatches.Clear();
			}

			this.SetUiAsFree();
		}
		#endregion
		#region Cmd_Reload
		private void Cmd_Reload_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItems.Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}
		/// <summary>
		/// Re-reads every selected file from disk with Load, dropping unsaved edits, then refreshes
		/// the item list for the current file.
		/// </summary>
		private void Cmd_Reload_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			if (Support.ConfirmDialogBox.Show(this, "Do you really want to reload all of the selected subtitle files?\r\n\r\nAny unsaved changes will be lost.", "Confirm reload", "Reload") == true)
			{
				foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
				{					
					s.Load();
				}
				this.SrtFileViewer_Update();
			}
			this.SetUiAsFree();
		}
		#endregion
		#region Cmd_Save
		/// <summary>
		/// Save needs every selected subtitle to be saveable; one unsaveable file in the selection
		/// disables the command for all of them.
		/// </summary>
		private void Cmd_Save_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItems.Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
			{
				if (s.IsSaveable == false)
				{
					e.CanExecute = false;
					return;
				}
			}
			e.CanExecute = true;
		}
		/// <summary>
		/// Collects only subtitles that are both modified-and-saveable and still backed by a valid
		/// file, then hands them to the save worker. Unmodified selections are skipped, and an
		/// empty list still starts the worker. BackgroundSave_RunWorkerCompleted frees the UI.
		/// </summary>
		private void Cmd_Save_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			this.StatusProgressBar_Show();
			this.StatusProgressBar_SetToIndeterminate("Saving...");

			List<Subtitle> saveThese = new List<Subtitle>();

			foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
			{
				if ((s.IsModifiedAndSaveable == true) && (s.IsUnderlyingFileStillValid))
				{
					saveThese.Add(s);
				}
			}

			this._BackgroundWorker_Save_StartTime = System.DateTime.Now;
			this._BackgroundWorker_Save.RunWorkerAsync(saveThese);
		}
		#endregion
		#region Cmd_SaveAs
		/// <summary>
		/// Save As needs exactly one selected subtitle. SelectedItem is checked for null before
		/// SelectedItems.Count, and the "as" cast rejects any item that is not a Subtitle.
		/// </summary>
		private void Cmd_SaveAs_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItem == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItems.Count != 1)
			{
				e.CanExecute = false;
				return;
			}
			Subtitle theSrtFile = this.SrtFileViewer.SelectedItem as Subtitle;
			if (theSrtFile == null)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}
		/// <summary>
		/// Writes the selected subtitle to a new path and opens that new file as a separate
		/// subtitle; the original stays loaded under its old path.
		/// </summary>
		private void Cmd_SaveAs_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();

			Subtitle theSrtFile = this.SrtFileViewer.SelectedItem as Subtitle;

			string userSelection = DialogHelper.SaveSrtFileDialog(theSrtFile.FileFullName);
			if (string.IsNullOrEmpty(userSelection) == false)
			{
				// SubtitleFileLookup is keyed by full path, so a target that is already loaded is
				// refused rather than creating two subtitles for one file.
				if (MasterList.SubtitleFileLookup.ContainsKey(userSelection) == true)
				{
					MessageBox.Show("A new subtitle cannot be saved at " + userSelection + " because there is already an existing subtitle from the same path in the database.");
				}
				else
				{
					// The overwrite flag follows whether the target file exists at this moment.
					bool overwrite = System.IO.File.Exists(userSelection);

					theSrtFile.Save(userSelection, overwrite);

					FileInfo theNewSrtFile = new FileInfo(userSelection);
					if (theNewSrtFile.Exists == true)
					{
						// The saved file is read back into a fresh Subtitle and added to the tree
						// through the same list-based call the directory load uses.
						Subtitle subtitle = new Subtitle(this.MasterList, theNewSrtFile.FullName);
						subtitle.Load();
						List<Subtitle> list = new List<Subtitle>();
						list.Add(subtitle);
						this.MasterList.LoadSubtitleListIntoTree(list);
					}
				}
			}

			this.SetUiAsFree();
		}
		#endregion
		#region Cmd_SaveAll
		/// <summary>
		/// Save All is enabled whenever any subtitle is loaded, whether or not any of them is
		/// modified.
		/// </summary>
		private void Cmd_SaveAll_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.MasterList.SubtitleFileLookup.Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}
		private void Cmd_SaveAll_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			this.StatusProgressBar_Show();
			this.StatusProgressBar_SetToIndeterminate("Saving...");

			List<Subtitle> saveThese = new List<Subtitle>();

			// Walks every loaded subtitle, not just the selection, with the same
			// modified-and-valid filter as Cmd_Save.
			foreach (Subtitle s in this.MasterList.SubtitleFileLookup.Values)
			{
				if ((s.IsModifiedAndSaveable == true) && (s.IsUnderlyingFileStillValid))
				{
					saveThese.Add(s);
				}
			}

			this._BackgroundWorker_Save_StartTime = System.DateTime.Now;
			this._BackgroundWorker_Save.RunWorkerAsync(saveThese);
		}
		#endregion
		#region Cmd_ExportAsHtml
		private void Cmd_ExportAsHtml_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItems.Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}
		/// <summary>
		/// Exports every selected subtitle into one HTML file chosen in a dialog; an empty result
		/// from the dialog means cancel and nothing is written.
		/// </summary>
		private void Cmd_ExportAsHtml_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();

			string userSelection = DialogHelper.SaveHtmlFileDialog("");
			if (string.IsNullOrEmpty(userSelection) == false)
			{
				List<Subtitle> subtitles = new List<Subtitle>();
				foreach (Subtitle subtitle in this.SrtFileViewer.SelectedItems)
				{
					subtitles.Add(subtitle);
				}
				Subtitle.ExportToHtmlFile(subtitles, userSelection);
			}

			this.SetUiAsFree();
		}
		#endregion
		#region Cmd_Rename
		/// <summary>
		/// Rename adds an IsSaveable check to the single-selection rules used by Save As.
		/// </summary>
		private void Cmd_Rename_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItem == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItems.Count != 1)
			{
				e.CanExecute = false;
				return;
			}
			Subtitle theSrtFile = this.SrtFileViewer.SelectedItem as Subtitle;
			if (theSrtFile == null)
			{
				e.CanExecute = false;
				return;
			}
			if (theSrtFile.IsSaveable == false)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}
		private void Cmd_Rename_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();

			Subtitle theSrtFile = this.SrtFileViewer.SelectedItem as Subtitle;

			string userSelection = DialogHelper.SaveSrtFileDialog(theSrtFile.FileFullName);
			if (string.IsNullOrEmpty(userSelection) == true)
			{
				this.SetUiAsFree();
				return;
			}

            // Any exception from RenameSubtitle is shown to the user and the UI is still freed
            // afterwards.
            try
            {
                this.MasterList.RenameSubtitle(theSrtFile, userSelection);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            this.SetUiAsFree();
		}
		#endregion
		#region Cmd_ChangeLanguage
		private void Cmd_ChangeLanguage_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItems.Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}
		/// <summary>
		/// Renames the language part of each selected file name. The dialog starts with the
		/// language of SelectedItem, the current selection, and offers the languages already known
		/// to MasterList.
		/// </summary>
		private void Cmd_ChangeLanguage_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();

			SetFileLanguageDialogParams theParams = new SetFileLanguageDialogParams();

			Subtitle theSrtFile = (Subtitle)(this.SrtFileViewer.SelectedItem);
			theParams.NewLanguage = theSrtFile.FilmLanguage;

			List<string> knownLanguages = MasterList.GetFilmLanguageList();
			SetFileLanguageDialog dialog = new SetFileLanguageDialog(theParams, knownLanguages);

			dialog.Owner = this;

			bool? result = dialog.ShowDialog();
			if (result == false)
			{
				this.SetUiAsFree();
				return;
			}

			List<Subtitle> SamePath = new List<Subtitle>();
			Dictionary<string, Subtitle> LegalMove = new Dictionary<string, Subtitle>();
			Dictionary<string, Subtitle> SourceCollidesWithExisting = new Dictionary<string, Subtitle>();
			
			foreach (Subtitle theSrtFile2 in this.SrtFileViewer.SelectedItems)
			{
				// The language segment is the run of non-dot characters right after the last dot
				// before a ".srt" extension in any case. With NewLanguage "fr",
				// "C:\Movies\Film.en.srt" becomes "C:\Movies\Film.fr.srt". A path with no dot
				// before the name, such as "C:\Movies\Film.srt", does not match and comes back
				// unchanged, so it lands in SamePath.
				string newFilePath = System.Text.RegularExpressions.Regex.Replace(theSrtFile2.FileFullName, @"(?<=\.)(?<Language>[^.]+)(?<Extension>\.[Ss][Rr][Tt])$", theParams.NewLanguage + "${Extension}");

				if (theSrtFile2.FileFullName == newFilePath)
				{
					SamePath.Add(theSrtFile2);
				}
				else
				{
					// A target path that is already in the lookup, or that another selected file
					// already moves to, would create two subtitles for one path, so that file is
					// kept apart from the legal moves. Each target is listed once.
					if (MasterList.SubtitleFileLookup.ContainsKey(newFilePath) == true || LegalMove.ContainsKey(newFilePath) == true)
					{
						SourceCollidesWithExisting[newFilePath] = theSrtFile2;
					}
					else
					{
						LegalMove.Add(newFilePath, theSrtFile2);
					}
				}
			}

			// All or nothing: a single collision cancels the whole operation before any file has
			// been renamed.
			if (SourceCollidesWithExisting.Count > 0)
			{
				System.Text.StringBuilder collisions = new System.Text.StringBuilder();
				foreach (KeyValuePair<string, Subtitle> x in SourceCollidesWithExisting)
				{
					collisions.AppendLine(x.Value.FileFullName + ", " + x.Key);
				}
				MessageBox.Show("The language of the following file(s) cannot be renamed because an existing subtitle with the same path is already in the database, or another selected file takes that path.\n\n" + collisions.ToString());
				this.SetUiAsFree();
				return;
			}

			// Renames run in dictionary order. The first failure stops the loop, and files already
			// renamed stay renamed.
			foreach (KeyValuePair<string, Subtitle> x in LegalMove)
			{
				try
				{
					this.MasterList.RenameSubtitle(x.Value, x.Key);
				}
				catch (Exception ex)
				{
					MessageBox.Show("An error occured while attempting to rename " + x.Value.FileFullName + " to " + x.Key + ".\n\n" + ex.Message);
					break;
				}
			}

			this.SetUiAsFree();
		}
		#endregion
		#region Cmd_ViewSrtFile
		/// <summary>
		/// Viewing a file needs a free UI and a selected item in the file list.
		/// </summary>
		private void Cmd_ViewSrtFile_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItem == null)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}
		/// <summary>
		/// Opens a separate, modeless window on the file at the selected subtitle's path. Show
		/// returns at once, so the UI is freed while that window stays open.
		/// </summary>
		private void Cmd_ViewSrtFile_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			if (this.SrtFileViewer.SelectedItem != null)
			{
				Subtitle selectedSrt = this.SrtFileViewer.SelectedItem as Subtitle;
				SrtFileViewer window = new SrtFileViewer(selectedSrt.FileFullName);
				window.Show();
			}
			this.SetUiAsFree();
		}
		#endregion		
		#region Cmd_ViewErrors
		/// <summary>
		/// Enabled only when the selected subtitle has at least one parsing error.
		/// </summary>
		private void Cmd_ViewErrors_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItem == null)
			{
				e.CanExecute = false;
				return;
			}
			Subtitle theSrtFile = this.SrtFileViewer.SelectedItem as Subtitle;
			if (theSrtFile == null)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = theSrtFile.SrtParsingErrorCount > 0;
		}
		/// <summary>
		/// Passes the error viewer its own list of copied strings, so the viewer holds a list
		/// separate from the subtitle's collection.
		/// </summary>
		private void Cmd_ViewErrors_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			if (this.SrtFileViewer.SelectedItem != null)
			{
				Subtitle theSrtFile = this.SrtFileViewer.SelectedItem as Subtitle;
				List<string> listOfStrings = new List<string>();
				foreach (string s in theSrtFile.SrtParsingErrors)
				{
					listOfStrings.Add(string.Copy(s));
				}
				ErrorViewer window = new ErrorViewer(theSrtFile.FileFullName, listOfStrings);
				window.Show();
			}
			this.SetUiAsFree();
		}
		#endregion
		#region Cmd_Exit
        /// <summary>
        /// Exit is always enabled, even while busy; Close still goes through Window_Closing and its
        /// unsaved-changes prompt.
        /// </summary>
        private void Cmd_Exit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Cmd_Exit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
        #endregion

        #region Cmd_ChangeFileEncodingTo...

        /// <summary>
        /// Shared CanExecute for all four encoding commands: a free UI and a non-empty selection in
        /// which every subtitle is saveable.
        /// </summary>
        private void Cmd_ChangeFileEncodingToAny_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItems.Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
			{
				if (s.IsSaveable == false)
				{
					e.CanExecute = false;
					return;
				}
			}
			e.CanExecute = true;
        }

        /// <summary>
        /// The encoding handlers only set the FileEncoding property on each selected subtitle,
        /// without setting the UI busy. Encoding.Default is the system's ANSI code page in .NET
        /// Framework.
        /// </summary>
        private void Cmd_ChangeFileEncodingToAnsi_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
            {
                s.FileEncoding = System.Text.Encoding.Default;
            }
        }

        private void Cmd_ChangeFileEncodingToUtf8_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
            {
                s.FileEncoding = System.Text.Encoding.UTF8;
            }
        }

        /// <summary>
        /// Encoding.Unicode is UTF-16 little-endian; the next handler uses
        /// Encoding.BigEndianUnicode for UTF-16 big-endian.
        /// </summary>
        private void Cmd_ChangeFileEncodingToUtf16_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
            {
                s.FileEncoding = System.Text.Encoding.Unicode;
            }
        }

        private void Cmd_ChangeFileEncodingToUtf16be_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
            {
                s.FileEncoding = System.Text.Encoding.BigEndianUnicode;
            }
        }

        #endregion

        #region Cmd_ChangeLineEndingsTo...

        /// <summary>
        /// Shared CanExecute for the three line-ending commands, with the same rules as the
        /// encoding commands.
        /// </summary>
        private void Cmd_ChangeLineEndingsToAny_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItems.Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
			{
				if (s.IsSaveable == false)
				{
					e.CanExecute = false;
					return;
				}
			}
			e.CanExecute = true;
        }

        /// <summary>
        /// Sets only the FileNewlineType property on each selected subtitle; the three handlers
        /// differ only in the NewlineType value.
        /// </summary>
        private void Cmd_ChangeLineEndingsToWindows_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
            {
                s.FileNewlineType = NewlineType.Windows;
            }
        }

        private void Cmd_ChangeLineEndingsToLinux_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
            {
                s.FileNewlineType = NewlineType.Linux;
            }
        }

        private void Cmd_ChangeLineEndingsToMac_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
            {
                s.FileNewlineType = NewlineType.Mac;
            }
        }

        #endregion

        #region Cmd_ItemInsertAbove
        /// <summary>
        /// Item commands look at SubtitleItemViewer. Each requires a selected SubtitleItem, and
        /// most also require that the subtitle containing it is saveable.
        /// </summary>
        private void Cmd_ItemInsertAbove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer.SelectedItem == null)
			{
				e.CanExecute = false;
				return;
			}
			SubtitleItem theItem = this.SubtitleItemViewer.SelectedItem as SubtitleItem;
			if (theItem == null)
			{
				e.CanExecute = false;
				return;
			}
			if (theItem.Parent.IsSaveable == false)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
        }

        private void Cmd_ItemInsertAbove_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.SetUiAsBusy();
            SubtitleItem theItem = (SubtitleItem)this.SubtitleItemViewer.SelectedItem;
            // The new item is zero-length and starts 1 ms before the selected item, so ordering
            // places it just ahead. A start of 00:00:05.000 gives 00:00:04.999 to 00:00:04.999; a
            // start of zero is clamped, giving 0 to 0.
            TimeSpan newStart = (theItem.TimeCodeStart > TimeSpan.Zero) ? theItem.TimeCodeStart - TimeSpan.FromMilliseconds(1) : TimeSpan.Zero;
            TimeSpan newEnd = newStart;
            theItem.Parent.AddNewItem(newStart, newEnd, string.Empty);
            // CalculateItemsOrder runs after the add so that the item order reflects the new entry
            // before SrtFileViewer_Update rebuilds the visible list.
            theItem.Parent.CalculateItemsOrder();
            this.SrtFileViewer_Update();
            this.SetUiAsFree();
        }
        #endregion
        #region Cmd_ItemInsertBelow
        private void Cmd_ItemInsertBelow_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer.SelectedItem == null)
			{
				e.CanExecute = false;
				return;
			}
			SubtitleItem theItem = this.SubtitleItemViewer.SelectedItem as SubtitleItem;
			if (theItem == null)
			{
				e.CanExecute = false;
				return;
			}
			if (theItem.Parent.IsSaveable == false)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
        }

        private void Cmd_ItemInsertBelow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.SetUiAsBusy();
            SubtitleItem theItem = (SubtitleItem)this.SubtitleItemViewer.SelectedItem;
            // The new item starts and ends 1 ms after the selected item's end: an end of
            // 00:00:07.500 gives a zero-length item at 00:00:07.501.
            TimeSpan newStart = theItem.TimeCodeEnd + TimeSpan.FromMilliseconds(1);
            TimeSpan newEnd = newStart;
            theItem.Parent.AddNewItem(newStart, newEnd, string.Empty);
            theItem.Parent.CalculateItemsOrder();
            this.SrtFileViewer_Update();
            this.SetUiAsFree();
        }
        #endregion
        #region Cmd_ItemRevert
        /// <summary>
        /// Revert is enabled only for an item flagged as modified; the parent's saveability is not
        /// checked here.
        /// </summary>
        private void Cmd_ItemRevert_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer.SelectedItem == null)
			{
				e.CanExecute = false;
				return;
			}
			SubtitleItem theItem = this.SubtitleItemViewer.SelectedItem as SubtitleItem;
            if (theItem == null)
			{
				e.CanExecute = false;
				return;
			}
			if (theItem.IsModified == false)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
        }

        private void Cmd_ItemRevert_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.SetUiAsBusy();
            SubtitleItem theItem = (SubtitleItem)this.SubtitleItemViewer.SelectedItem;

            // The dialog sets three independent flags on theParams, and only the parts the user
            // ticked are reverted: start time, end time or text.
            RevertItemDialogParams theParams = new RevertItemDialogParams(theItem);
            RevertItemDialog dialog = new RevertItemDialog(theParams);
            dialog.Owner = this;
            bool? result = dialog.ShowDialog();
            if ((result == false) || (result == null))
            {
                this.SetUiAsFree();
                return;
            }

            if (theParams.RevertTimeStart == true)
            {
                theItem.RevertTimeCodeStart();
            }
            if (theParams.RevertTimeEnd == true)
            {
                theItem.RevertTimeCodeEnd();
            }
            if (theParams.RevertText == true)
            {
                theItem.RevertText();
            }

            this.SetUiAsFree();
        }
        #endregion
        #region Cmd_ItemDelete
        private void Cmd_ItemDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer.SelectedItem == null)
			{
				e.CanExecute = false;
				return;
			}
			SubtitleItem theItem = this.SubtitleItemViewer.SelectedItem as SubtitleItem;
			if (theItem == null)
			{
				e.CanExecute = false;
				return;
			}
			if (theItem.Parent.IsSaveable == false)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
        }
		
        private void Cmd_ItemDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.SetUiAsBusy();
			// After confirmation the selected item is removed from its subtitle, the order is
			// recalculated and the item list is refreshed.
			if (Support.ConfirmDialogBox.Show(this, "Do you really want to delete the selected item?", "Confirm item delete", "Delete") == true)
            {
                SubtitleItem theItem = (SubtitleItem)this.SubtitleItemViewer.SelectedItem;
                theItem.Parent.DeleteItem(theItem);
                theItem.Parent.CalculateItemsOrder();
                this.SrtFileViewer_Update();
            }
            this.SetUiAsFree();
        }
        #endregion
        #region Cmd_ItemMergeWithFollowing
        /// <summary>
        /// Merging needs a Following item to absorb, so the last item of a subtitle cannot be
        /// merged.
        /// </summary>
        private void Cmd_ItemMergeWithFollowing_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer.SelectedItem == null)
			{
				e.CanExecute = false;
				return;
			}
			SubtitleItem theItem = this.SubtitleItemViewer.SelectedItem as SubtitleItem;
			if (theItem == null)
			{
				e.CanExecute = false;
				return;
			}
			if (theItem.Following == null)
			{
				e.CanExecute = false;
				return;
			}
			if (theItem.Parent.IsSaveable == false)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
        }
		
        private void Cmd_ItemMergeWithFollowing_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.SetUiAsBusy();
            if (Support.ConfirmDialogBox.Show(this, "Do you really want to merge the two items together?", "Confirm item merge", "Merge") == true)
            {
                // A takes B's end time and gains B's text on a new line, then B is deleted. With A
                // 1.000 to 2.000 "Hi" and B 2.100 to 3.000 "there", A becomes 1.000 to 3.000 with
                // "Hi\nthere".
                SubtitleItem A = (SubtitleItem)this.SubtitleItemViewer.SelectedItem;
                SubtitleItem B = A.Following;
                A.TimeCodeEnd = B.TimeCodeEnd;
                A.Text = A.Text + "\n" + B.Text;
                A.Parent.DeleteItem(B);
                A.Parent.CalculateItemsOrder();
                this.SrtFileViewer_Update();
            }
            this.SetUiAsFree();
        }
        #endregion
        #region Cmd_ItemSplit
        private void Cmd_ItemSplit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer.SelectedItem == null)
			{
				e.CanExecute = false;
				return;
			}
			SubtitleItem theItem = this.SubtitleItemViewer.SelectedItem as SubtitleItem;
			if (theItem == null)
			{
				e.CanExecute = false;
				return;
			}
			// Splitting requires a positive duration, so a zero-length or reversed item cannot be
			// split.
			if (theItem.TimeCodeDuration <= TimeSpan.Zero)
			{
				e.CanExecute = false;
				return;
			}
			if (theItem.Parent.IsSaveable == false)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
        }
		
        private void Cmd_ItemSplit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.SetUiAsBusy();
			if (Support.ConfirmDialogBox.Show(this, "Do you really want to split the item in two?", "Confirm item split", "Split item") == true)
            {
                SubtitleItem A = (SubtitleItem)this.SubtitleItemViewer.SelectedItem;
                // The item is cut at half its duration and both halves keep the full text. With
                // start 10.000 and end 12.000, the 2000 ms duration gives a 1000 ms midpoint, so A
                // becomes 10.000 to 11.000 and the new item B runs 11.000 to 12.000.
                double midpointInMilliseconds = A.TimeCodeDuration.TotalMilliseconds / 2;
                TimeSpan midpoint = TimeSpan.FromMilliseconds(midpointInMilliseconds);
                SubtitleItem B = new SubtitleItem(A.Parent, A.TimeCodeStart + midpoint, A.TimeCodeEnd, A.Text, 0, 0);
                A.TimeCodeEnd = A.TimeCodeStart + midpoint;
                // B is added straight to SubtitleItems instead of through AddNewItem, and
                // CalculateItemsOrder then places it after A.
                A.Parent.SubtitleItems.Add(B);
                A.Parent.CalculateItemsOrder();
                this.SrtFileViewer_Update();
            }
            this.SetUiAsFree();
        }
        #endregion
		#region Cmd_PostOcrCleanup
		private void Cmd_PostOcrCleanup_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
		}
		private void Cmd_PostOcrCleanup_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			this.SetUiAsFree();
		}
		#endregion
		
		#region Cmd_ItemAutoMergeExactRepeats
		private void Cmd_ItemAutoMergeExactRepeats_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItems.Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
			{
				if (s.IsSaveable == false)
				{
					e.CanExecute = false;
					return;
				}
			}
			e.CanExecute = true;
		}
		
		/// <summary>
		/// Runs MergeExactRepeats on every selected subtitle after a single confirmation, then
		/// refreshes the item list for the current file.
		/// </summary>
		private void Cmd_ItemAutoMergeExactRepeats_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			if (Support.ConfirmDialogBox.Show(this, "Do you really want to Merge all Exact Repeats?", "Confirm Merge All Exact Repeats", "Merge all exact repeats") == true)
			{
				foreach (Subtitle theSrtFile in this.SrtFileViewer.SelectedItems)
				{
					theSrtFile.MergeExactRepeats();
				}
				this.SrtFileViewer_Update();
			}
			this.SetUiAsFree();
		}
		#endregion
		#region Cmd_ItemAutoAdjustTouchingItems
		private void Cmd_ItemAutoAdjustTouchingItems_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItems.Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
			{
				if (s.IsSaveable == false)
				{
					e.CanExecute = false;
					return;
				}
			}
			e.CanExecute = true;
		}
		
		private void Cmd_ItemAutoAdjustTouchingItems_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			if (Support.ConfirmDialogBox.Show(this, "Do you really want to adjust the timing of all touching items?", "Confirm Adjust Timing of Touching Items", "Adjust touching items") == true)
			{
				foreach (Subtitle theSrtFile in this.SrtFileViewer.SelectedItems)
				{
					// Applies FixExactOverlaps with an argument of 10 to every selected subtitle.
					theSrtFile.FixExactOverlaps(10);
				}
				this.SrtFileViewer_Update();
			}
			this.SetUiAsFree();
		}
		#endregion


		#region Cmd_RegexQueryAdd
		private void Cmd_RegexQueryAdd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsUiFree;
		}
		/// <summary>
		/// Creates a new user query and opens the editor on it. The category list comes from
		/// MasterList, and the first category is preselected when one exists.
		/// </summary>
		private void Cmd_RegexQueryAdd_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();

			List<string> labels = MasterList.GetRegexQueryCategoryList();
			string categoryLabel = (labels.Count > 0) ? labels[0] : string.Empty;
			
			// Starts from a blank query with scope Text, culture invariance on, ignore-case and
			// multiline off, and false as the final argument.
			RegexQuery theQuery = new RegexQuery(categoryLabel, string.Empty, string.Empty, RegexQueryScope.Text, true, false, false, string.Empty, false);
			RegexQueryEditor dialog = new RegexQueryEditor(theQuery, labels);
			dialog.Owner = this;
			bool? result = dialog.ShowDialog();
			if ((result == true) && (result != null))
			{
				// Only on OK are the edited fields committed with AcceptEditFields and the query
				// added to its category node. On cancel the new object is simply dropped.
				theQuery.AcceptEditFields();
				// The node is looked up by the category chosen in the editor, which may differ
				// from the one preselected.
				RegexQueryTreeNode categoryNode = MasterList.GetRegexQueryCategoryNode(theQuery.Category);
				categoryNode.RegexQueryList.Add(theQuery);
			}

			this.SetUiAsFree();
		}
		#endregion
		#region Cmd_RegexQueryDuplicate
		private void Cmd_RegexQueryDuplicate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.MainTree_TestIfSelectedItemIsRegexQuery() == false)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}
		/// <summary>
		/// Duplicating copies every setting of the selected query, appends " (Duplicate)" to the
		/// name, passes false as the final argument and lets the user edit the copy before it is
		/// added.
		/// </summary>
		private void Cmd_RegexQueryDuplicate_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			
			List<string> labels = MasterList.GetRegexQueryCategoryList();

			RegexQuery theQuery = this.MainTree.SelectedItem as RegexQuery;
			RegexQuery theNewQuery = new RegexQuery(theQuery.Category, theQuery.Name + " (Duplicate)", theQuery.RegexQueryString, theQuery.Scope, theQuery.CultureInvariant, theQuery.IgnoreCase, theQuery.Multiline, theQuery.RegexReplacementString, false);
            theNewQuery.RegexReplacementString = theQuery.RegexReplacementString;
			RegexQueryEditor dialog = new RegexQueryEditor(theNewQuery, labels);
			dialog.Owner = this;
			bool? result = dialog.ShowDialog();
			if ((result == true) && (result != null))
			{
				theNewQuery.AcceptEditFields();
				RegexQueryTreeNode categoryNode = MasterList.GetRegexQueryCategoryNode(theNewQuery.Category);
				categoryNode.RegexQueryList.Add(theNewQuery);
			}

			this.SetUiAsFree();
		}
		#endregion
		#region Cmd_RegexQueryEdit
		/// <summary>
		/// Edit and Remove refuse queries whose BuiltIn flag is set, so the seeded entries cannot
		/// be changed or deleted through these commands.
		/// </summary>
		private void Cmd_RegexQueryEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.MainTree_TestIfSelectedItemIsRegexQuery() == false)
			{
				e.CanExecute = false;
				return;
			}
			RegexQuery theQuery = this.MainTree.SelectedItem as RegexQuery;
			if (theQuery == null)
			{
				e.CanExecute = false;
				return;
			}
			if (theQuery.BuiltIn == true)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}
		/// <summary>
		/// Edits the selected query in place. If its category changed, the query is moved from the
		/// old category node to the new one and empty category nodes are pruned.
		/// </summary>
		private void Cmd_RegexQueryEdit_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();

			RegexQuery theQuery = this.MainTree.SelectedItem as RegexQuery;
			string originalCategory = theQuery.Category;

			List<string> labels = MasterList.GetRegexQueryCategoryList();
			RegexQueryEditor dialog = new RegexQueryEditor(theQuery, labels);
			dialog.Owner = this;
			bool? result = dialog.ShowDialog();
			if ((result == true) && (result != null))
			{
				theQuery.AcceptEditFields();
				if(theQuery.Category != originalCategory)
				{
					RegexQueryTreeNode categoryNode = MasterList.GetRegexQueryCategoryNode(originalCategory);
					// Contains checks guard both the removal and the add, so the query never ends
					// up listed twice in one category.
					if (categoryNode.RegexQueryList.Contains(theQuery) == true)
					{
						categoryNode.RegexQueryList.Remove(theQuery);
					}

					RegexQueryTreeNode categoryNode2 = MasterList.GetRegexQueryCategoryNode(theQuery.Category);
					if (categoryNode2.RegexQueryList.Contains(theQuery) == false)
					{
						categoryNode2.RegexQueryList.Add(theQuery);
					}

					// Pruning runs after the move so an old category emptied by it disappears from
					// the tree.
					MasterList.PruneEmptyRegexQueryCategoryNodes();
				}
			}

			this.SetUiAsFree();
		}
		#endregion
		#region Cmd_RegexQueryRemove
		private void Cmd_RegexQueryRemove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.MainTree_TestIfSelectedItemIsRegexQuery() == false)
			{
				e.CanExecute = false;
				return;
			}
			RegexQuery theQuery = this.MainTree.SelectedItem as RegexQuery;
			if (theQuery == null)
			{
				e.CanExecute = false;
				return;
			}
			if (theQuery.BuiltIn == true)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}
		private void Cmd_RegexQueryRemove_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			if (Support.ConfirmDialogBox.Show(this, "Do you really want to remove the selected Subtitle Text Query?", "Confirm remove", "Remove") == true)
			{
				// The query is removed from the node of its own category, and empty category nodes
				// are then pruned.
				RegexQuery theQuery = this.MainTree.SelectedItem as RegexQuery;
				string theCategory = theQuery.Category;

				RegexQueryTreeNode theCategoryNode = MasterList.GetRegexQueryCategoryNode(theCategory);
				if (theCategoryNode.RegexQueryList.Contains(theQuery) == true)
				{
					theCategoryNode.RegexQueryList.Remove(theQuery);
				}

				MasterList.PruneEmptyRegexQueryCategoryNodes();
			}

			this.SetUiAsFree();
		}
		#endregion
		#region Cmd_RegexQueryApplyToSelectedItems
		/// <summary>
		/// Enabled when an item is selected and at least one selected query has a valid
		/// replacement; queries without one do not count toward enabling.
		/// </summary>
		private void Cmd_RegexQueryApplyToSelectedItems_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SubtitleItemViewer.SelectedItem == null)
			{
				e.CanExecute = false;
				return;
			}
			if (MasterList.SelectedRegexQueries.Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			foreach(RegexQuery r in MasterList.SelectedRegexQueries)
			{
				if (r.IsRegexReplacementValid == true)
				{
					e.CanExecute = true;
					return;
				}
			}
			e.CanExecute = false;
		}
		private void Cmd_RegexQueryApplyToSelectedItems_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.SetUiAsBusy();
			if (Support.ConfirmDialogBox.Show(this, "Do you really want to apply the selected Regex Replacement Pattern(s)?", "Confirm Regex Replacement", "Apply Regex replacement") == true)
            {
                // Only SubtitleItemViewer.SelectedItem is rewritten, even if several rows are
                // selected.
                SubtitleItem theItem = (SubtitleItem)this.SubtitleItemViewer.SelectedItem;
                // Queries without a valid replacement are skipped; the others run in turn.
                foreach (RegexQuery theRegexToUse in this.MasterList.SelectedRegexQueries)
                {
                    if (theRegexToUse.IsRegexReplacementValid == true)
                    {
                        theRegexToUse.RunReplacement(theItem);
                    }
                }
            }
            this.SetUiAsFree();
        }
		#endregion
		#region Cmd_RegexQueryApplyToSelectedFiles
		private void Cmd_RegexQueryApplyToSelectedFiles_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer == null)
			{
				e.CanExecute = false;
				return;
			}
			if (this.SrtFileViewer.SelectedItems.Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			foreach (Subtitle s in this.SrtFileViewer.SelectedItems)
			{
				if (s.IsSaveable == false)
				{
					e.CanExecute = false;
					return;
				}
			}
			if (MasterList.SelectedRegexQueries.Count == 0)
			{
				e.CanExecute = false;
				return;
			}
			foreach (RegexQuery r in MasterList.SelectedRegexQueries)
			{
				if (r.IsRegexReplacementValid == true)
				{
					e.CanExecute = true;
					return;
				}
			}
			e.CanExecute = false;
		}
		private void Cmd_RegexQueryApplyToSelectedFiles_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			if (Support.ConfirmDialogBox.Show(this, "Do you really want to apply the selected Regex Replacement Pattern(s)?", "Confirm Regex Replacement", "Apply Regex replacement") == true)
			{
				// Query-major order: each valid query runs over every item of every selected file
				// before the next query starts, so later queries see the output of earlier ones.
				foreach (RegexQuery theRegexToUse in MasterList.SelectedRegexQueries)
				{
					if (theRegexToUse.IsRegexReplacementValid == true)
					{
						foreach (Subtitle theSrtFile in this.SrtFileViewer.SelectedItems)
						{
							foreach (SubtitleItem theItem in theSrtFile.SubtitleItems)
							{
								theRegexToUse.RunReplacement(theItem);
							}
						}
					}
				}
			}
			this.SetUiAsFree();
		}
		#endregion


		#region Cmd_LangMapAdd
		private void Cmd_LangMapAdd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsUiFree;
		}
		/// <summary>
		/// The dialog edits the LanguageMap through its params object; the map is added to
		/// LanguageMappingList only when the dialog returns true.
		/// </summary>
		private void Cmd_LangMapAdd_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();

			LanguageMap map = new LanguageMap(string.Empty, string.Empty);
			LanguageMapEditorParams theParams = new LanguageMapEditorParams(map);
			LanguageMapEditor dialog = new LanguageMapEditor(theParams);
			dialog.Owner = this;
			bool? result = dialog.ShowDialog();
			if (result == true)
			{
				MasterList.LanguageMappingList.Add(map);
			}

			this.SetUiAsFree();
		}
		#endregion
		#region Cmd_LangMapEdit
		private void Cmd_LangMapEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
		}
		private void Cmd_LangMapEdit_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			this.SetUiAsFree();
		}
		#endregion		
		#region Cmd_LangMapRemove
		private void Cmd_LangMapRemove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
		}
		private void Cmd_LangMapRemove_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
			this.SetUiAsFree();
		}
		#endregion


		#region Cmd_EditOptions
		private void Cmd_EditOptions_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (this.IsUiBusy == true)
			{
				e.CanExecute = false;
				return;
			}
			e.CanExecute = true;
		}
		private void Cmd_EditOptions_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			this.SetUiAsBusy();
            // Settings are saved before the options dialog opens.
            Properties.Settings.Default.Save();
			OptionsDialog optionsDialog = new OptionsDialog();
			optionsDialog.Owner = this;
			optionsDialog.ShowDialog();
			this.SetUiAsFree();
		}
		#endregion


		#region Cmd_About
		private void Cmd_About_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}
		/// <summary>
		/// The About box is modal and does not change the busy state.
		/// </summary>
		private void Cmd_About_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			AboutBox aboutBox = new AboutBox();
			aboutBox.Owner = this;
			aboutBox.ShowDialog();
		}
		#endregion


        /// <summary>
        /// Runs on the worker thread. It scans the chosen directory recursively, sorts the found
        /// files and directories, creates and loads a Subtitle for each new file, and returns a
        /// DirScanResults. The UI thread receives this object in BackgroundLoad_RunWorkerCompleted
        /// and fills the tree from it.
        /// </summary>
        private void BackgroundLoad_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
            BackgrounderProgressState progressReporter = new BackgrounderProgressState();
            progressReporter.Set("Starting...", true, 0, 0, 100);
            // The first argument of ReportProgress is always 0 in this file; the progress details
            // travel in the state object instead.
            this._BackgroundWorker_Load.ReportProgress(0, progressReporter);

            string theSelectedSrcDir = (string)e.Argument;

            List<string> listOfSrtFilesFound = new List<string>();
			List<string> listOfDirectoriesFound = new List<string>();
            List<Subtitle> listOfSubtitlesToAddToTree = new List<Subtitle>();

            this.BackgroundLoad_DoWork_ScanForSrtFilesInDir(progressReporter, theSelectedSrcDir, listOfSrtFilesFound, listOfDirectoriesFound);

            // Sorting gives a stable path order for loading and for the lists handed to the tree.
            listOfSrtFilesFound.Sort();
			listOfDirectoriesFound.Sort();

            this.BackgroundLoad_DoWork_LoadSrtData(progressReporter, listOfSrtFilesFound, listOfSubtitlesToAddToTree);
            
            DirScanResults results = new DirScanResults(theSelectedSrcDir, listOfSubtitlesToAddToTree, listOfDirectoriesFound);
            e.Result = results;
		}

        /// <summary>
        /// Depth-first scan: the .srt files of each directory are collected first, then every
        /// subdirectory is recorded and descended into. Files already in SubtitleFileLookup are
        /// skipped, so reopening a directory adds only new files.
        /// </summary>
        private void BackgroundLoad_DoWork_ScanForSrtFilesInDir(BackgrounderProgressState theProgress, string dirToRecurse, List<string> listOfSrtFilesFound, List<string> listOfDirectoriesFound)
        {
            theProgress.Set("Scanning " + dirToRecurse, true, 0, 0, 100);
            this._BackgroundWorker_Load.ReportProgress(0, theProgress);

			// An UnauthorizedAccessException from either listing is swallowed, so an unreadable
			// directory is skipped and the scan goes on with its siblings.
			try
			{
				// With a three-letter pattern such as "*.srt", Directory.GetFiles also matches
				// longer extensions that begin with "srt".
				foreach (string s in Directory.GetFiles(dirToRecurse, "*.srt"))
				{
					if (this.MasterList.SubtitleFileLookup.ContainsKey(s) == false)
					{
						listOfSrtFilesFound.Add(s);
					}
				}
			}
			catch (UnauthorizedAccessException)
			{
				// ignore
			}

			try
			{
				foreach (string s in Directory.GetDirectories(dirToRecurse))
				{
					// Every subdirectory is recorded, even one that holds no .srt files.
					listOfDirectoriesFound.Add(s);
					this.BackgroundLoad_DoWork_ScanForSrtFilesInDir(theProgress, s, listOfSrtFilesFound, listOfDirectoriesFound);
				}
			}
			catch (UnauthorizedAccessException)
			{
				// ignore
			}
        }

        /// <summary>
        /// Works in two phases. First a Subtitle object is created for each path, with determinate
        /// progress. Then the subtitles are loaded, either spread over one helper thread per
        /// processor or one by one on this worker thread, depending on the MultithreadingEnabled
        /// setting.
        /// </summary>
        private void BackgroundLoad_DoWork_LoadSrtData(BackgrounderProgressState theProgress, List<string> listOfSrtFilesFound, List<Subtitle> listOfSubtitlesToAddToTree)
        {
            int loadCycleCount = 0;

            theProgress.Set("Preparing to load Srt data...", false, 0, 0, listOfSrtFilesFound.Count);
            this._BackgroundWorker_Load.ReportProgress(0, theProgress);
            
            foreach (string s in listOfSrtFilesFound)
            {
                loadCycleCount++;
                theProgress.Update("Preparing to load Srt data...", loadCycleCount);
                this._BackgroundWorker_Load.ReportProgress(0, theProgress);

				Subtitle subtitle = new Subtitle(this.MasterList, s);
                listOfSubtitlesToAddToTree.Add(subtitle);
            }

            if (SubHubWpf.Properties.Settings.Default.MultithreadingEnabled == true)
            {
                theProgress.Set("Loading...", true, 0, 0, 100);
                this._BackgroundWorker_Load.ReportProgress(0, theProgress);

                // One bucket is created per logical processor reported by
                // Environment.ProcessorCount.
                int nFuckingCoresBitch = Environment.ProcessorCount;
                List<List<Subtitle>> distribute = new List<List<Subtitle>>();
                for (int i = 1; i <= nFuckingCoresBitch; i++)
                {
                    distribute.Add(new List<Subtitle>());
                }

                // Round-robin distribution: with 4 processors and 10 subtitles the buckets receive
                // indices 0,1,2,3,0,1,2,3,0,1, giving sizes 3,3,2,2. With fewer subtitles than
                // processors some buckets stay empty, and a helper is still started for each.
                int index = 0;
                foreach (Subtitle s in listOfSubtitlesToAddToTree)
                {
                    distribute[index].Add(s);
                    if (index < nFuckingCoresBitch - 1)
                    {
                        index++;
                    }
                    else
                    {
                        index = 0;
                    }
                }

                foreach (List<Subtitle> list in distribute)
                {
                    BackgroundLoadHelperThread t = new BackgroundLoadHelperThread(list);
                    // The completion handler is subscribed and the thread added to the list before
                    // Start. A helper that finishes at once therefore finds itself in the list to
                    // remove, instead of leaving an entry behind that the wait loop below would
                    // wait on forever.
                    t.Completed += this.BackgroundLoad_DoWork_LoadSrtData_ThreadCompleted;
                    lock (this._BackgroundWorker_Load_ThreadList)
                    {
                        this._BackgroundWorker_Load_ThreadList.Add(t);
                    }
                    t.Start();
                }

                // Polls every 100 ms until the completion handlers have emptied the list. This
                // blocks only the worker thread; the UI thread stays responsive.
                bool allHelpersDone = false;
                while (allHelpersDone == false)
                {
                    System.Threading.Thread.Sleep(100);
                    lock (this._BackgroundWorker_Load_ThreadList)
                    {
                        if (this._BackgroundWorker_Load_ThreadList.Count == 0)
                        {
                            allHelpersDone = true;
                        }
                    }
                }

                // Returning here skips the single-threaded path below.
                return;
            }

            // Single-threaded path: progress is determinate, from 0 to the subtitle count, and
            // each file's path is shown while it loads.
            loadCycleCount = 0;
            theProgress.Set("Loading...", false, 0, 0, listOfSubtitlesToAddToTree.Count);
            this._BackgroundWorker_Load.ReportProgress(0, theProgress);

            foreach (Subtitle s in listOfSubtitlesToAddToTree)
            {
                loadCycleCount++;
                theProgress.Update("Loading " + s.FileFullName, loadCycleCount);
                this._BackgroundWorker_Load.ReportProgress(0, theProgress);

                s.Load();
            }
        }

        /// <summary>
        /// Raised for each helper thread when it finishes; removing it under the shared lock is
        /// what lets the polling loop in BackgroundLoad_DoWork_LoadSrtData end.
        /// </summary>
        private void BackgroundLoad_DoWork_LoadSrtData_ThreadCompleted(object sender, BackgroundLoadHelperThreadCompletedEventArgs e)
        {
            lock (this._BackgroundWorker_Load_ThreadList)
            {
                this._BackgroundWorker_Load_ThreadList.Remove((BackgroundLoadHelperThread)sender);
            }
        }

        /// <summary>
        /// Copies the reported state onto the status bar; this handler runs on the thread that
        /// created the worker, the UI thread.
        /// </summary>
        private void BackgroundLoad_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            BackgrounderProgressState progressReporter = (BackgrounderProgressState)e.UserState;
            this.StatusProgressBar_Set(progressReporter.StatusText, progressReporter.ProgressBarIsIndeterminate, progressReporter.ProgressBarMinimum, progressReporter.ProgressBarValue, progressReporter.ProgressBarMaximum);
        }

        /// <summary>
        /// Hides the progress bar, then either reports the worker's exception or loads the results
        /// into the tree. Directories are loaded before subtitles, and the scanned root's node is
        /// then selected. On error the tree is left unchanged. The UI is freed in both cases.
        /// </summary>
        private void BackgroundLoad_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.StatusProgressBar_Hide();
            DirScanResults results = null;
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
            else
            {
                results = (DirScanResults)e.Result;
                this.MasterList.LoadDirectoryListIntoTree(results._ListOfDirectoriesFound);
                this.MasterList.LoadSubtitleListIntoTree(results._ListOfSubtitlesToAddToTree);
                
                // Selecting the scanned root's node runs a query over it and its subdirectories,
                // so the file list shows what was just loaded.
                DirTreeNode n = this.MasterList.GetTreeNodeForDirPathOrNull(results._DirectoryPath);
                if (n != null)
                {
                    this.BrowserItem_DirectoryWithSubs_SelectedHelper(n);
                }

                if (Properties.Settings.Default.DebugShowLoadStats == true)
                {
                    TimeSpan elapsed = System.DateTime.Now.Subtract(this._BackgroundWorker_Load_StartTime);
                    MessageBox.Show("Total time to load: " + elapsed.ToString());
                }
            }
            this.SetUiAsFree();
        }

        /// <summary>
        /// Runs MasterList.PerformQuery on the worker thread; the matches are picked up from
        /// SubtitleQueryResultsList by the completion handler.
        /// </summary>
        private void BackgroundQuery_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgrounderProgressState progressReporter = new BackgrounderProgressState();
            this._BackgroundWorker_Query.ReportProgress(0, progressReporter);

            MasterList.PerformQuery();
        }

        private void BackgroundQuery_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// On the UI thread the matches are copied one by one from the staging list into
        /// FileMatches. The staging list is then cleared so that the next query starts from empty.
        /// </summary>
        private void BackgroundQuery_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.StatusProgressBar_Hide();
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
            else
            {
                foreach (Subtitle theSubtitle in MasterList.SubtitleQueryResultsList)
                {
                    MasterList.FileMatches.Add(theSubtitle);
                }
                MasterList.SubtitleQueryResultsList.Clear();

                if (Properties.Settings.Default.DebugShowQueryStats == true)
                {
                    TimeSpan elapsed = System.DateTime.Now.Subtract(this._BackgroundWorker_Query_StartTime);
                    MessageBox.Show("Total time to query: " + elapsed.ToString());
                }
            }
            this.SetUiAsFree();
        }

        /// <summary>
        /// Saves each subtitle in turn and reloads it straight away, so its in-memory state matches
        /// what was just written.
        /// </summary>
        private void BackgroundSave_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgrounderProgressState progressReporter = new BackgrounderProgressState();
            progressReporter.Set("Saving...", true, 0, 0, 100);
            this._BackgroundWorker_Save.ReportProgress(0, progressReporter);

            List<Subtitle> saveThese = (List<Subtitle>)e.Argument;

			// The try wraps the whole loop, so an ApplicationException from one file stops the
			// remaining saves. Other exception types leave DoWork and reach RunWorkerCompleted as
			// e.Error.
			try
			{
				progressReporter.Set("Saving...", false, 0, 0, saveThese.Count);
				this._BackgroundWorker_Save.ReportProgress(0, progressReporter);
				int saveCount = 0;
				foreach (Subtitle s in saveThese)
				{
					saveCount++;
					progressReporter.Update("Saving " + s.FileFullName, saveCount);
					this._BackgroundWorker_Save.ReportProgress(0, progressReporter);

					s.Save();
					s.Load();
				}
			}
			catch (ApplicationException theException)
			{
				MessageBox.Show(theException.Message + "\n\n" + theException.InnerException.ToString());
			}
        }

        private void BackgroundSave_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            BackgrounderProgressState progressReporter = (BackgrounderProgressState)e.UserState;
            this.StatusProgressBar_Set(progressReporter.StatusText, progressReporter.ProgressBarIsIndeterminate, progressReporter.ProgressBarMinimum, progressReporter.ProgressBarValue, progressReporter.ProgressBarMaximum);
        }

        /// <summary>
        /// Hides the bar, reports any error or the optional save timing, and frees the UI that
        /// Cmd_Save or Cmd_SaveAll left busy.
        /// </summary>
        private void BackgroundSave_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.StatusProgressBar_Hide();
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
            else if (Properties.Settings.Default.DebugShowSaveStats == true)
            {
                TimeSpan elapsed = System.DateTime.Now.Subtract(this._BackgroundWorker_Save_StartTime);
                MessageBox.Show("Total time to save: " + elapsed.ToString());
            }
            this.SetUiAsFree();
        }

        /// <summary>
        /// Shows the bar and label and resets them to a blank, determinate 0 to 100 state, so
        /// nothing from a previous run is left on screen.
        /// </summary>
        private void StatusProgressBar_Show()
        {
            this.ProgressReportBar.Visibility = Visibility.Visible;
            this.ProgressReportBar.IsIndeterminate = false;
            this.ProgressReportBar.Minimum = 0;
            this.ProgressReportBar.Value = 0;
            this.ProgressReportBar.Maximum = 100;
            this.ProgressReportLabel.Text = string.Empty;
            this.ProgressReportLabel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Switches the bar to indeterminate with the given label; a null label is shown as empty
        /// text.
        /// </summary>
        private void StatusProgressBar_SetToIndeterminate(string statusString)
        {
            if (statusString != null)
            {
                this.ProgressReportLabel.Text = statusString;
            }
            else
            {
                this.ProgressReportLabel.Text = string.Empty;
            }
            this.ProgressReportBar.IsIndeterminate = true;
        }

        /// <summary>
        /// Applies explicit determinate values, turning off any indeterminate animation. A null
        /// label becomes empty text.
        /// </summary>
        private void StatusProgressBar_Set(string statusString, bool isIndeterminate, int barMinimum, int barValue, int barMaximum)
        {
            if (statusString != null)
            {
                this.ProgressReportLabel.Text = statusString;
            }
            else
            {
                this.ProgressReportLabel.Text = string.Empty;
            }
            this.ProgressReportBar.IsIndeterminate = false;
            this.ProgressReportBar.Minimum = barMinimum;
            this.ProgressReportBar.Value = barValue;
            this.ProgressReportBar.Maximum = barMaximum;
        }

        /// <summary>
        /// Uses Visibility.Hidden rather than Collapsed, so the bar and label keep their layout
        /// space and the status area does not shift when they appear.
        /// </summary>
        private void StatusProgressBar_Hide()
        {
            this.ProgressReportBar.Visibility = Visibility.Hidden;
            this.ProgressReportBar.IsIndeterminate = false;
            this.ProgressReportBar.Minimum = 0;
            this.ProgressReportBar.Value = 0;
            this.ProgressReportBar.Maximum = 100;
            this.ProgressReportLabel.Text = string.Empty;
            this.ProgressReportLabel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// True only when the tree's selected item is a DirTreeNode;
        /// MainTree_GetSelectedDirTreeNode returns null in every other case.
        /// </summary>
        private bool MainTree_TestIfSelectedItemIsDirTreeNode()
        {
            if ((this.MainTree.SelectedItem != null) && (this.MainTree.SelectedItem is DirTreeNode))
            {
                return true;
            }
            return false;
        }

        private DirTreeNode MainTree_GetSelectedDirTreeNode()
        {
            DirTreeNode n = null;
            if (this.MainTree_TestIfSelectedItemIsDirTreeNode())
            {
                n = this.MainTree.SelectedItem as DirTreeNode;
            }
            return n;
        }

        /// <summary>
        /// Walks up the visual tree from the event's original source to the nearest TreeViewItem.
        /// Selected is a bubbling event, so a handler on a parent item also receives it for nested
        /// items, and this finds the item that was really selected. Reaching the TreeView itself,
        /// or a null element, returns null.
        /// </summary>
        private static TreeViewItem GetTreeViewItemFromChild(System.Windows.DependencyObject child)
        {
			if (child == null)
			{
				return null;
			}
			if (child is TreeViewItem)
			{
				return child as TreeViewItem;
			}
			else if (child is TreeView)
			{
				return null;
			}
			return GetTreeViewItemFromChild(System.Windows.Media.VisualTreeHelper.GetParent(child));
		}

		private bool MainTree_TestIfSelectedItemIsRegexQuery()
		{
			if ((this.MainTree.SelectedItem != null) && (this.MainTree.SelectedItem is RegexQuery))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Starts a query run. It sets the UI busy, clears FileMatches, shows an indeterminate bar
		/// and starts the query worker; BackgroundQuery_RunWorkerCompleted hides the bar and frees
		/// the UI. Callers set the query on MasterList beforehand.
		/// </summary>
		private void DoTheFileQuery()
		{
            this.SetUiAsBusy();

            this._BackgroundWorker_Query_StartTime = System.DateTime.Now;
            MasterList.FileMatches.Clear();
            this.StatusProgressBar_Show();
            this.StatusProgressBar_SetToIndeterminate("Searching Subtitles...");
            this._BackgroundWorker_Query.RunWorkerAsync();
		}

		private void SrtFileViewer_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			this.SrtFileViewer_Update();
		}

		/// <summary>
		/// Rebuilds ItemMatches from MasterList.FilterSubtitleItemList for the selected subtitle.
		/// With no selection the list stays empty, and with several selected only SelectedItem is
		/// shown.
		/// </summary>
		private void SrtFileViewer_Update()
        {
            MasterList.ItemMatches.Clear();
			Subtitle theSrtFile = this.SrtFileViewer.SelectedItem as Subtitle;
			if (theSrtFile != null)
			{
                foreach (SubtitleItem s in MasterList.FilterSubtitleItemList(theSrtFile))
                {
                    MasterList.ItemMatches.Add(s);
                }
            }
		}

		private void SrtFileViewer_SetInitialSort()
		{
			Dictionary<string, GridViewColumnHeader> dictionaryOfHeaders = Support.WpfHelper.GetGridViewColumnHeaderList(this.SrtFileViewer);
			// The header dictionary must contain "FileShortName", or this lookup throws
			// KeyNotFoundException while the window loads.
			GridViewColumnHeader initialSortHeader = dictionaryOfHeaders["FileShortName"];
			this.SrtFileViewer_SetSort(initialSortHeader, System.ComponentModel.ListSortDirection.Ascending);
		}

		/// <summary>
		/// Clicking the header that was last sorted on flips its direction; clicking any other
		/// header sorts ascending. Clicking Name twice gives ascending and then descending.
		/// </summary>
		private void SrtFileViewer_ColumnHeaderClicked(object sender, System.Windows.RoutedEventArgs e)
		{
			GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
			if (header != null)
			{
				System.ComponentModel.ListSortDirection newSortDirection = System.ComponentModel.ListSortDirection.Ascending;

				if (header != this._SrtFileViewer_LastHeaderClicked)
				{
					newSortDirection = System.ComponentModel.ListSortDirection.Ascending;
				}
				else
				{
					if (this._SrtFileViewer_LastDirection == System.ComponentModel.ListSortDirection.Ascending)
					{
						newSortDirection = System.ComponentModel.ListSortDirection.Descending;
					}
					else
					{
						newSortDirection = System.ComponentModel.ListSortDirection.Ascending;
					}
				}
				this.SrtFileViewer_SetSort(header, newSortDirection);
			}
		}

		/// <summary>
		/// Clears the arrow on the previous header, puts an up or down arrow on this one, applies
		/// the sort and then stores the header and direction for the next click.
		/// </summary>
		private void SrtFileViewer_SetSort(GridViewColumnHeader theHeader, System.ComponentModel.ListSortDirection theSortDirection)
		{
			// The column's header text is the key that the sort method maps to a property name.
			string theColumnName = theHeader.Column.Header as string;

			if (this._SrtFileViewer_LastHeaderClicked != null)
			{
				this._SrtFileViewer_LastHeaderClicked.Column.HeaderTemplate = null;
			}
			if (theSortDirection == System.ComponentModel.ListSortDirection.Ascending)
			{
				theHeader.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as System.Windows.DataTemplate;
			}
			else
			{
				theHeader.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as System.Windows.DataTemplate;
			}

			this.SrtFileViewer_Sort(theColumnName, theSortDirection);
			this._SrtFileViewer_LastHeaderClicked = theHeader;
			this._SrtFileViewer_LastDirection = theSortDirection;
		}

		/// <summary>
		/// Maps a header's display text to the property it sorts on, so "Name" sorts by
		/// FileShortName. Existing SortDescriptions are cleared first, so exactly one sort key is
		/// active. A header missing from the switch throws ArgumentException, so adding a column
		/// requires adding a case here.
		/// </summary>
		private void SrtFileViewer_Sort(string ColumnName, System.ComponentModel.ListSortDirection SortDirection)
		{
			string theBindingProperty = string.Empty;
			
			this.SrtFileViewer.Items.SortDescriptions.Clear();
			
			switch (ColumnName)
			{
				case "Status":
					theBindingProperty = "Status";
					break;
				case "Name":
					theBindingProperty = "FileShortName";
					break;
				case "Year":
					theBindingProperty = "FilmYear";
					break;
				case "Language":
					theBindingProperty = "FilmLanguage";
					break;
				case "Items":
					theBindingProperty = "ItemCount";
					break;
				case "Srt Errors":
					theBindingProperty="SrtParsingErrorCount";
					break;
				case "Timing Problems":
					theBindingProperty="InvalidTimingItemsCount";
					break;
				case "Formatting Problems":
					theBindingProperty="TotalFormattingProblemCount";
					break;
				case "Modified":
					theBindingProperty = "ModifiedSubtitleItemsCount";
					break;
				case "Deleted":
					theBindingProperty = "DeletedSubtitleItemsCount";
					break;
				case "Encoding":
					theBindingProperty = "FileEncodingAsString";
					break;
                case "Newline":
                    theBindingProperty = "FileNewlineType";
                    break;
                default:
					throw new ArgumentException("SrtFileViewer column '" + ColumnName + "' does not have a sort definition.");
			}
			
			System.ComponentModel.SortDescription sd = new System.ComponentModel.SortDescription(theBindingProperty, SortDirection);
			this.SrtFileViewer.Items.SortDescriptions.Add(sd);
			this.SrtFileViewer.Items.Refresh();
		}

		private void SubtitleItemViewer_SetInitialSort()
		{
			Dictionary<string, GridViewColumnHeader> dictionaryOfHeaders = Support.WpfHelper.GetGridViewColumnHeaderList(this.SubtitleItemViewer);
			// The header dictionary must contain "PositionSummaryString", or the initial sort
			// throws while the window loads.
			GridViewColumnHeader initialSortHeader = dictionaryOfHeaders["PositionSummaryString"];
			this.SubtitleItemViewer_SetSort(initialSortHeader, System.ComponentModel.ListSortDirection.Ascending);
		}

		/// <summary>
		/// Same toggle rules as the file list, tracked in the item list's own fields.
		/// </summary>
		private void SubtitleItemViewer_ColumnHeaderClicked(object sender, System.Windows.RoutedEventArgs e)
		{
			GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
			if (header != null)
			{
				System.ComponentModel.ListSortDirection newSortDirection = System.ComponentModel.ListSortDirection.Ascending;

				if (header != this._SubtitleItemViewer_LastHeaderClicked)
				{
					newSortDirection = System.ComponentModel.ListSortDirection.Ascending;
				}
				else
				{
					if (this._SubtitleItemViewer_LastDirection == System.ComponentModel.ListSortDirection.Ascending)
					{
						newSortDirection = System.ComponentModel.ListSortDirection.Descending;
					}
					else
					{
						newSortDirection = System.ComponentModel.ListSortDirection.Ascending;
					}
				}
				this.SubtitleItemViewer_SetSort(header, newSortDirection);
			}
		}

		private void SubtitleItemViewer_SetSort(GridViewColumnHeader theHeader, System.ComponentModel.ListSortDirection theSortDirection)
		{
			string theColumnName = theHeader.Column.Header as string;

			if (this._SubtitleItemViewer_LastHeaderClicked != null)
			{
				this._SubtitleItemViewer_LastHeaderClicked.Column.HeaderTemplate = null;
			}
			if (theSortDirection == System.ComponentModel.ListSortDirection.Ascending)
			{
				theHeader.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as System.Windows.DataTemplate;
			}
			else
			{
				theHeader.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as System.Windows.DataTemplate;
			}

			this.SubtitleItemViewer_Sort(theColumnName, theSortDirection);
			this._SubtitleItemViewer_LastHeaderClicked = theHeader;
			this._SubtitleItemViewer_LastDirection = theSortDirection;
		}

		/// <summary>
		/// Same mapping for the item list: "ID" sorts by PositionInTime, and an unknown header
		/// throws ArgumentException.
		/// </summary>
		private void SubtitleItemViewer_Sort(string ColumnName, System.ComponentModel.ListSortDirection SortDirection)
		{
			string theBindingProperty = string.Empty;

			this.SubtitleItemViewer.Items.SortDescriptions.Clear();

			switch (ColumnName)
			{
				case "ID":
					theBindingProperty = "PositionInTime";
					break;
				case "Start":
					theBindingProperty = "TimeCodeStart";
					break;
				case "End":
					theBindingProperty = "TimeCodeEnd";
					break;
				case "Duration":
					theBindingProperty="TimeCodeDuration";
					break;
				case "Text":
					theBindingProperty = "Text";
					break;
				case "Lines":
					theBindingProperty="LineCount";
					break;
				case "Chars":
					theBindingProperty = "CharacterCount";
					break;
				case "Width":
					theBindingProperty = "MaxLineLengthCount";
					break;
				case "Preceding":
					theBindingProperty = "TimeSincePrevious";
					break;
				case "Following":
					theBindingProperty="TimeTillFollowing";
					break;
				case "Touching":
					theBindingProperty="IsTouching";
					break;
				case "Overlapping":
					theBindingProperty="IsOverlapping";
					break;
				case "Out of Order":
					theBindingProperty="IsOutOfOrder";
					break;
				case "Modified":
					theBindingProperty = "IsModified";
					break;
				default:
					throw new ArgumentException("SubtitleItemViewer column '" + ColumnName + "' does not have a sort definition.");
			}

			System.ComponentModel.SortDescription sd = new System.ComponentModel.SortDescription(theBindingProperty, SortDirection);
			this.SubtitleItemViewer.Items.SortDescriptions.Add(sd);
			this.SubtitleItemViewer.Items.Refresh();
		}

		#region Browser Item Events
		/// <summary>
		/// The fixed browser entries store a preset file or item query on MasterList and run it at
		/// once.
		/// </summary>
		private void BrowserItem_AllFiles_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.AllFiles);
			DoTheFileQuery();
		}

		/// <summary>
		/// Both directory handlers find the real selected item first. This one passes false to
		/// SetQuery, and DirectoryWithSubs passes true through its helper.
		/// </summary>
		private void BrowserItem_Directory_Selected(object sender, RoutedEventArgs e)
		{
			TreeViewItem theItem = GetTreeViewItemFromChild(e.OriginalSource as System.Windows.DependencyObject);
			if ((theItem != null) && (theItem.Header is DirTreeNode))
			{
				MasterList.FileMatches.Clear();
				DirTreeNode theSelectedDirTreeNode = theItem.Header as DirTreeNode;
				this.MasterList.SetQuery(theSelectedDirTreeNode, false);
				this.DoTheFileQuery();
			}
		}

		private void BrowserItem_DirectoryWithSubs_Selected(object sender, RoutedEventArgs e)
		{
			TreeViewItem theItem = GetTreeViewItemFromChild(e.OriginalSource as System.Windows.DependencyObject);
			if ((theItem != null) && (theItem.Header is DirTreeNode))
			{
				MasterList.FileMatches.Clear();
				DirTreeNode theSelectedDirTreeNode = theItem.Header as DirTreeNode;
				
				this.BrowserItem_DirectoryWithSubs_SelectedHelper(theSelectedDirTreeNode);
			}
		}

		/// <summary>
		/// Shared by the directory tree handler, the open commands, activation handling and the
		/// load completion handler, so all of them query the same way.
		/// </summary>
		private void BrowserItem_DirectoryWithSubs_SelectedHelper(DirTreeNode theSelectedSrcDir)
		{
			this.MasterList.SetQuery(theSelectedSrcDir, true);
			this.DoTheFileQuery();
		}

		/// <summary>
		/// The language and year handlers follow the same pattern: locate the selected
		/// TreeViewItem, check its header type, clear the matches and run the matching SetQuery
		/// overload.
		/// </summary>
		private void BrowserItem_FilmLanguage_Selected(object sender, RoutedEventArgs e)
		{
			TreeViewItem theItem = GetTreeViewItemFromChild(e.OriginalSource as System.Windows.DependencyObject);
			if ((theItem != null) && (theItem.Header is FilmLanguageNode))
			{
				MasterList.FileMatches.Clear();
				FilmLanguageNode theSelectedFilmLanguageNode = theItem.Header as FilmLanguageNode;
				this.MasterList.SetQuery(theSelectedFilmLanguageNode);
				this.DoTheFileQuery();
			}
		}

		private void BrowserItem_FilmYear_Selected(object sender, RoutedEventArgs e)
		{
			TreeViewItem theItem = GetTreeViewItemFromChild(e.OriginalSource as System.Windows.DependencyObject);
			if ((theItem != null) && (theItem.Header is FilmYearNode))
			{
				MasterList.FileMatches.Clear();
				FilmYearNode theSelectedFilmYearNode = theItem.Header as FilmYearNode;
				this.MasterList.SetQuery(theSelectedFilmYearNode);
				this.DoTheFileQuery();
			}
		}

		private void BrowserItem_RegexQuery_Selected(object sender, RoutedEventArgs e)
		{
			TreeViewItem theItem = GetTreeViewItemFromChild(e.OriginalSource as System.Windows.DependencyObject);
			if ((theItem != null) && (theItem.Header is RegexQuery))
			{
				MasterList.FileMatches.Clear();
				RegexQuery theSelectedRegexQuery = theItem.Header as RegexQuery;
				this.MasterList.SetQuery(theSelectedRegexQuery);
				this.DoTheFileQuery();
			}
		}


		/// <summary>
		/// Each remaining handler maps one fixed browser entry to a PresetFileQueryType or
		/// PresetItemQueryType and runs it through DoTheFileQuery.
		/// </summary>
		private void BrowserItem_Statistics_FilesWithErrors_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.Status_FilesWithErrors);
			DoTheFileQuery();
		}

		private void BrowserItem_Status_UnloadableFiles_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.Status_UnloadableFiles);
			DoTheFileQuery();
		}

		private void BrowserItem_Path_TooLong_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.Path_TooLong);
			DoTheFileQuery();
		}

		private void BrowserItem_Timing_Touching_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Timing_Touching);
			DoTheFileQuery();
		}

		private void BrowserItem_Timing_Overlapping_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Timing_Overlapping);
			DoTheFileQuery();
		}

		private void BrowserItem_Timing_NegativeDuration_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Timing_NegativeDuration);
			DoTheFileQuery();
		}

		private void BrowserItem_Timing_TooShort_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Timing_TooShort);
			DoTheFileQuery();
		}

		private void BrowserItem_Timing_TooLong_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Timing_TooLong);
			DoTheFileQuery();
		}

		private void BrowserItem_Timing_OutOfOrder_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Timing_OutOfOrder);
			DoTheFileQuery();
		}

		private void BrowserItem_FileEncoding_Ansi_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.FileEncoding_Ansi);
			DoTheFileQuery();
		}

		private void BrowserItem_FileEncoding_Utf8_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.FileEncoding_Utf8);
			DoTheFileQuery();
		}

		private void BrowserItem_FileEncoding_Utf16_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.FileEncoding_Utf16);
			DoTheFileQuery();
		}

		private void BrowserItem_FileEncoding_Utf16be_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.FileEncoding_Utf16be);
			DoTheFileQuery();
		}

        private void BrowserItem_FileEncoding_Utf32_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.FileEncoding_Utf32);
			DoTheFileQuery();
		}

		private void BrowserItem_FileEncoding_Utf32be_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.FileEncoding_Utf32be);
			DoTheFileQuery();
		}

		private void BrowserItem_FileEncoding_AlternateCodePage_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.FileEncoding_AlternateCodePage);
			DoTheFileQuery();
		}

		private void BrowserItem_FileNewlineType_Windows_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.FileNewlineType_Windows);
			DoTheFileQuery();
		}

		private void BrowserItem_FileNewlineType_Linux_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.FileNewlineType_Linux);
			DoTheFileQuery();
		}

		private void BrowserItem_FileNewlineType_Mac_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.FileNewlineType_Mac);
			DoTheFileQuery();
		}

		private void BrowserItem_FileNewlineType_Mixed_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.FileNewlineType_Mixed);
			DoTheFileQuery();
		}

		private void BrowserItem_FileNewlineType_Unknown_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.FileNewlineType_Unknown);
			DoTheFileQuery();
		}

		private void BrowserItem_Status_Modified_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Status_Modified);
			DoTheFileQuery();
		}

		private void BrowserItem_Status_Unsavable_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.Status_Unsavable);
			DoTheFileQuery();
		}
        private void BrowserItem_Status_ModifiedSinceLoad_Selected(object sender, RoutedEventArgs e)
        {
            MasterList.SetQuery(PresetFileQueryType.Status_FileModifiedAfterLoad);
            DoTheFileQuery();
        }
		private void BrowserItem_Statistics_FilesWithWarnings_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetFileQueryType.Status_FilesWithWarnings);
			DoTheFileQuery();
		}

		private void BrowserItem_Lines_Empty_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Lines_Empty);
			DoTheFileQuery();
		}

		private void BrowserItem_Lines_3_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Lines_3);
			DoTheFileQuery();
		}

		private void BrowserItem_Lines_4Plus_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Lines_4Plus);
			DoTheFileQuery();
		}

		private void BrowserItem_Format_MismatchedCodes_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Format_MismatchedCodes);
			DoTheFileQuery();
		}

		private void BrowserItem_Format_TooManyCodes_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Format_TooManyCodes);
			DoTheFileQuery();
		}

		private void BrowserItem_Format_ContainsPositioning_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Format_ContainsPositioning);
			DoTheFileQuery();
		}

		private void BrowserItem_Format_ContainsColor_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Format_ContainsColor);
			DoTheFileQuery();
		}

		private void BrowserItem_Format_ContainsItalics_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Format_ContainsItalics);
			DoTheFileQuery();
		}

		private void BrowserItem_Format_ContainsBolding_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Format_ContainsBolding);
			DoTheFileQuery();
		}

		private void BrowserItem_Format_ContainsUnderlining_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Format_ContainsUnderlining);
			DoTheFileQuery();
		}

		private void BrowserItem_Format_ContainsExtraWhitespace_Selected(object sender, RoutedEventArgs e)
		{
			MasterList.SetQuery(PresetItemQueryType.Format_ContainsExtraWhitespace);
			DoTheFileQuery();
		}
		#endregion

        /// <summary>
        /// Validates the filter fields, stores them as the active filter, picks the query type from
        /// which fields are filled and runs the query.
        /// </summary>
        private void FilterSearchButton_Click(object sender, RoutedEventArgs e)
        {
            #region Test regex patterns
            if (MasterList.FilterRegexEnabled && (MasterList.FilterFileName.Length > 0))
            {
                try
                {
                    // The input text is irrelevant; IsMatch is called only so that an invalid
                    // pattern throws while being parsed, and the search is then abandoned before
                    // anything runs.
                    System.Text.RegularExpressions.Regex.IsMatch(@"Blah blah", MasterList.FilterFileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("The File Name search is not a valid Regex pattern.\n\nDetails:\n" + ex.Message);
                    return;
                }
            }
            if (MasterList.FilterRegexEnabled && (MasterList.FilterItemText.Length > 0))
            {
                try
                {
                    System.Text.RegularExpressions.Regex.IsMatch(@"Blah blah", MasterList.FilterItemText);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("The Item Text search is not a valid Regex pattern.\n\nDetails:\n" + ex.Message);
                    return;
                }
            } 
            #endregion

            // Both fields empty means there is nothing to search for, so no query is started.
            if ((MasterList.FilterFileName.Length == 0) && (MasterList.FilterItemText.Length == 0))
            {
                MessageBox.Show("Both fields are empty so there is nothing to search for.");
                return;
            }
			
			// The filter is stored as active before the query is chosen.
			MasterList.SetActiveFilter();

			#region Sort out proper query mode
			// With both fields filled, the file-name query is set and then extended with the
			// item-text query through AddToQuery; with one field filled, only its own query is
			// set.
			if ((MasterList.FilterFileName.Length > 0) && (MasterList.FilterItemText.Length > 0))
			{
				MasterList.SetQuery(PresetFileQueryType.Filter_FileName);
				MasterList.AddToQuery(PresetItemQueryType.Filter_ItemText);
			}
			else if (MasterList.FilterFileName.Length > 0)
            {
				MasterList.SetQuery(PresetFileQueryType.Filter_FileName);
            }
            else if (MasterList.FilterItemText.Length > 0)
			{
				MasterList.SetQuery(PresetItemQueryType.Filter_ItemText);
            }
			#endregion

			DoTheFileQuery();
        }

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged on the window for the given name; with no subscribers it does
		/// nothing.
		/// </summary>
		public void NotifyPropertyChanged(string info)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
		/// <summary>
		/// The only name raised is "UiIsFree", sent by SetUiAsBusy and SetUiAsFree after each
		/// change to MasterList.UiIsFree.
		/// </summary>
		public void NotifyPropertyChanged_All()
		{
			this.NotifyPropertyChanged("UiIsFree");
		}
		#endregion


	}
}
