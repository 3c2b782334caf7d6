using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media;
using Mathertel;
using SubHubWpf.Support;

namespace SubHubWpf
{
    // Note:
    // Comparable members (<, >, etc) based on TimeCodeStart
    // Internally line breaks are char 10 "\n"
    public class SubtitleItem : IComparable<SubtitleItem>, INotifyPropertyChanged
    {
        #region Core Members

        private Subtitle _Parent;

        private TimeSpan _TimeCodeStart;
        private TimeSpan _OriginalTimeCodeStart;

        private TimeSpan _TimeCodeEnd;
        private TimeSpan _OriginalTimeCodeEnd;

        private String _Text;
        private String _OriginalText;

        private String _TextWithFormatCodesRemoved;

        private int _PositionEncounteredInFile;
        private int _PositionMarkedInFile;

        private int _CharacterCount;
        private int _LineCount;
        private int _MaxLineLengthCount;
        private int _FormattingCodesCount;
        private int _FormattingCodesMismatchCount;

        private SortedList<int, DiffSlice> _DiffSlices;

        private int _PositionInTime;
        private SubtitleItem _Previous;
        private TimeSpan _TimeSincePrevious;
        private SubtitleItem _Following;
        private TimeSpan _TimeTillFollowing;
        private bool _IsTouching;
        private bool _IsOverlapping;

        #endregion Core Members

        #region Core Members Get; Set

        /// <summary>
        /// Reference to the parent Subtitle that owns or contains
        /// the SubtitleItem
        /// </summary>
        /// <value>The parent.</value>
        public Subtitle Parent
        {
            get { return _Parent; }
        }

        /// <summary>
        /// Gets or sets the start timecode for the item.
        /// </summary>
        /// <value>The start timecode</value>
        public TimeSpan TimeCodeStart
        {
            get
            {
                return this._TimeCodeStart;
            }
            set
            {
                // Setting the same value does nothing, which keeps the parent from recalculating
                // the order and raising notifications for no change.
                if (this._TimeCodeStart != value)
                {
                    this._TimeCodeStart = value;
                    // The modified list is updated before the parent recalculates the item order,
                    // and this item's bindings are refreshed last so they see both results.
                    this.AlertParentOfChanges();
                    Parent.CalculateItemsOrder();
                    this.NotifyPropertyChanged_All();
                }
            }
        }
        /// <summary>
        /// Gets the start timecode as a string formatted
        /// for SubRip Subtitle (.srt) files
        /// </summary>
        /// <value>The start timecode as string.</value>
        public string TimeCodeStartAsString
        {
            // The format is hh:mm:ss,mmm, the comma separator used by SRT files.
            get { return SubtitleItem.TimeCodeToSrtString(TimeCodeStart); }
        }

        public TimeSpan OriginalTimeCodeStart
        {
            get { return _OriginalTimeCodeStart; }
        }

        public string OriginalTimeCodeStartAsString
        {
            get { return SubtitleItem.TimeCodeToSrtString(OriginalTimeCodeStart); }
        }

        /// <summary>
        /// Gets or sets the end timecode for the item.
        /// </summary>
        /// <value>The end timecode</value>
        public TimeSpan TimeCodeEnd
        {
            get
            {
                return this._TimeCodeEnd;
            }
            set
            {
                if (this._TimeCodeEnd != value)
                {
                    this._TimeCodeEnd = value;
                    // Same order as for the start time: modified list first, then the parent's
                    // order calculation, then this item's notifications.
                    this.AlertParentOfChanges();
                    Parent.CalculateItemsOrder();
                    this.NotifyPropertyChanged_All();
                }
            }
        }
        /// <summary>
        /// Gets the end timecode as a string formatted for
        /// SubRip Subtitle (.srt) files
        /// </summary>
        /// <value>The end timecode as string.</value>
        public string TimeCodeEndAsString
        {
            get { return SubtitleItem.TimeCodeToSrtString(TimeCodeEnd); }
        }

        public TimeSpan OriginalTimeCodeEnd
        {
            get { return _OriginalTimeCodeEnd; }
        }

        public string OriginalTimeCodeEndAsString
        {
            get { return SubtitleItem.TimeCodeToSrtString(OriginalTimeCodeEnd); }
        }

        /// <summary>
        /// Gets or sets the text content of the item.
        /// Line breaks are "\n"
        /// </summary>
        /// <value>The text.</value>
        public String Text
        {
            get
            {
                return this._Text;
            }
            set
            {
                // Converting before comparing means text that differs only in line break style
                // from the current value counts as unchanged and raises no notifications.
                var newTextWithCorrectLineBreak = ConvertToInternalTextFormat(value);

                if (this._Text != newTextWithCorrectLineBreak)
                {
                    this._Text = newTextWithCorrectLineBreak;

                    // Statistics and the change view are rebuilt before the parent is alerted and
                    // bindings are notified, so listeners read values that already match the new
                    // text.
                    this.RefreshCachedTextStatistics();

                    this.AlertParentOfChanges();
                    this.NotifyPropertyChanged_All();
                }
            }
        }
        /// <summary>
        /// Gets or sets the text content of the item.
        /// Line breaks are the native platform line breaks
        /// </summary>
        /// <value>The text.</value>
        public String NativeText
        {
            get
            {
                return ConvertToNativePlatformTextFormat(this.Text);
            }
            set
            {
                Text = value;
            }
        }

        public String OriginalText
        {
            get { return _OriginalText; }
        }

        public String NativeOriginalText
        {
            get { return ConvertToNativePlatformTextFormat(this.OriginalText); }
        }

        public String TextWithFormatCodesRemoved
        {
            // Kept in step with Text by CalculateCharacterStats; it is never set from outside the
            // class.
            get { return _TextWithFormatCodesRemoved; }
            private set { _TextWithFormatCodesRemoved = value; }
        }

        //That is the item order at the moment it was imported/saved
        //to satisfy users who think they need to keep SRT files
        //in a specific order
        public int PositionEncounteredInFile
        {
            get { return _PositionEncounteredInFile; }
            set { _PositionEncounteredInFile = value; }
        }

        //That is the item order marked when the start times
        //are viewed in a bird's eye view; that is to make sure all subtitles
        //are in consecutive time order that the players expect;
        //it can be the same order as the item was encountered in the file, or
        //not, in which case the player might complain the subtitles are
        //not saved in the correct timecode order, above and beyond
        //the fact they are saved out of order per what the user wants.
        public int PositionMarkedInFile
        {
            get { return _PositionMarkedInFile; }
            set { _PositionMarkedInFile = value; }
        }

        public SubtitleItem(Subtitle parent,
            TimeSpan timeCodeStart, TimeSpan timeCodeEnd,
            String text,
            int positionEncounteredInFile, int positionMarkedInFile)
        {
            // Every setter and AlertParentOfChanges dereference Parent, so an item without a
            // parent is refused at construction.
            if (parent == null)
            {
                throw new ApplicationException("Parent Subtitle cannot be null for SubtitleItem.");
            }

            this._Parent = parent;
            this._TimeCodeStart = timeCodeStart;
            this._TimeCodeEnd = timeCodeEnd;
            // Stored in the internal format so all statistics and comparisons work on "\n" breaks
            // only.
            this._Text = ConvertToInternalTextFormat(text);

            this._PositionEncounteredInFile = positionEncounteredInFile;
            this._PositionMarkedInFile = positionMarkedInFile;

            //Make these blank but not null
            DiffSlices = new SortedList<int, DiffSlice>();

            // Originals are taken before the statistics run so a new item starts unmodified and
            // CalculateDiff returns early with no slices.
            ResetOriginalFields();
            RefreshCachedTextStatistics();
        }

        public bool IsModified
        {
            get
            {
                if (IsStartTimeModified) return true;
                if (IsEndTimeModified) return true;
                if (IsTextModified) return true;

                return false;
            }
        }

        public bool IsStartTimeModified
        {
            get
            {
                if (this._TimeCodeStart != this._OriginalTimeCodeStart) return true;

                return false;
            }
        }

        public bool IsEndTimeModified
        {
            get
            {
                if (this._TimeCodeEnd != this._OriginalTimeCodeEnd) return true;

                return false;
            }
        }

        public bool IsTextModified
        {
            get
            {
                // Both sides are in the internal line break format, so a text that differs only in
                // break style is not counted as modified.
                if (this._Text != this._OriginalText) return true;

                return false;
            }
        }

        /// <summary>
        /// Each assignment goes through its setter, so only the fields that differ from the saved
        /// values raise notifications and reach the parent.
        /// </summary>
        public void Revert()
        {
            this.TimeCodeStart = this.OriginalTimeCodeStart;
            this.TimeCodeEnd = this.OriginalTimeCodeEnd;
            this.Text = this.OriginalText;
        }

        public void RevertTimeCodeStart()
        {
            this.TimeCodeStart = this.OriginalTimeCodeStart;
        }

        public void RevertTimeCodeEnd()
        {
            this.TimeCodeEnd = this.OriginalTimeCodeEnd;
        }

        public void RevertText()
        {
            this.Text = this.OriginalText;
        }

        // This is needed after each save operation otherwise
        // the item will persist in the modified list after saved
        public void ResetOriginalFields()
        {
            // After this call IsModified is false until one of the three values changes again; the
            // change view is rebuilt against the new original, which leaves it empty.
            this._OriginalText = this._Text;
            this._OriginalTimeCodeStart = this._TimeCodeStart;
            this._OriginalTimeCodeEnd = this._TimeCodeEnd;
            this.CalculateDiff();
            this.NotifyPropertyChanged_All();
        }

        public void AlertParentOfChanges()
        {
            // The parent's list holds each modified item once; it is added when any of start, end
            // or text differs from the saved values and removed as soon as none does.
            if (this.IsModified == true)
            {
                if (Parent.ModifiedSubtitleItems.Contains(this) == false)
                {
                    Parent.ModifiedSubtitleItems.Add(this);
                }
            }
            else
            {
                if (Parent.ModifiedSubtitleItems.Contains(this))
                {
                    Parent.ModifiedSubtitleItems.Remove(this);
                }
            }

            // The parent is notified in both branches, since its counts can depend on this item
            // becoming modified or unmodified.
            Parent.NotifyPropertyChanged_All();
        }

        public TimeSpan TimeCodeDuration
        {
            // Negative when the end comes before the start; see IsNegativeDuration.
            get { return TimeCodeEnd - TimeCodeStart; }
        }

        /// <summary>
        /// Determines whether [is negative duration]
        /// </summary>
        /// <remarks>
        /// started >= ended is treated as a negative duration, so the
        /// way to decide if an item is really a negative
        /// duration is to see if started is >= ended
        /// </remarks>
        /// <returns>
        ///   <c>true</c> if [is negative duration]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsNegativeDuration
        {
            get
            {
                // Zero length counts as negative, so start equal to end is flagged as well.
                if (this.TimeCodeStart >= this.TimeCodeEnd) return true;

                return false;
            }
        }

        #endregion Core Members Get; Set

        #region Cached Text Statistics

        private void RefreshCachedTextStatistics()
        {
            CalculateCharacterStats();
            FormattingCodesCount_Calculate();
            FormattingCodesMismatchCount_Calculate();
            CalculateDiff();
        }

        public int CharacterCount
        {
            get { return _CharacterCount; }
            private set { _CharacterCount = value; }
        }

        public int LineCount
        {
            get { return _LineCount; }
            private set { _LineCount = value; }
        }

        public int MaxLineLengthCount
        {
            get { return _MaxLineLengthCount; }
            private set { _MaxLineLengthCount = value; }
        }

        public int FormattingCodesCount
        {
            get { return _FormattingCodesCount; }
            private set { _FormattingCodesCount = value; }
        }

        public int FormattingCodesMismatchCount
        {
            get { return _FormattingCodesMismatchCount; }
            private set { _FormattingCodesMismatchCount = value; }
        }

        public SortedList<int, DiffSlice> DiffSlices
        {
            get { return _DiffSlices; }
            private set { _DiffSlices = value; }
        }

        #endregion Cached Text Statistics

        #region Calculation Operations for Cached Text Statistics

        /// <summary>
        /// Calculates the character statistics for Text
        /// </summary>
        /// <remarks>
        /// Called when ever Text changes
        /// Sets   TextWithFormatCodesRemoved field
        ///        CharacterCount field
        ///        LineCount field
        ///        MaxLineLengthCount field        
        /// </remarks>
        private void CalculateCharacterStats()
        {
            // Removals here are case-sensitive while FormattingCodesCount_Calculate matches
            // without case, so a marker such as "<I>" is counted as a format code but stays in
            // TextWithFormatCodesRemoved and in CharacterCount.
            String sourceString = this.Text;

            // Most typical format code markers

            sourceString = sourceString.Replace("<i>", String.Empty);
            sourceString = sourceString.Replace("</i>", String.Empty);
            sourceString = sourceString.Replace("<b>", String.Empty);
            sourceString = sourceString.Replace("</b>", String.Empty);
            sourceString = sourceString.Replace("<u>", String.Empty);
            sourceString = sourceString.Replace("</u>", String.Empty);

            sourceString = sourceString.Replace("[i]", String.Empty);
            sourceString = sourceString.Replace("[/i]", String.Empty);
            sourceString = sourceString.Replace("[b]", String.Empty);
            sourceString = sourceString.Replace("[/b]", String.Empty);
            sourceString = sourceString.Replace("[u]", String.Empty);
            sourceString = sourceString.Replace("[/u]", String.Empty);

            TextWithFormatCodesRemoved = sourceString;

            // Line breaks are not counted as characters. Example: "<i>Hi</i>\nthere" strips to
            // "Hi\nthere", giving CharacterCount 7, LineCount 2 and MaxLineLengthCount 5.
            int totalCharacters = sourceString.Replace("\n", String.Empty).Length;

            CharacterCount = totalCharacters;

            // Splitting always yields at least one element, so empty text gives LineCount 1 and
            // MaxLineLengthCount 0, and a trailing "\n" adds an empty last line.
            String[] lines = sourceString.Split("\n".ToCharArray());

            LineCount = lines.Length;

            // Reset before the loop so the maximum is never carried over from the previous text.
            MaxLineLengthCount = 0;
            int currentLineCount = 0;

            foreach (String lineString in lines)
            {
                currentLineCount = lineString.Length;

                if (currentLineCount > MaxLineLengthCount) MaxLineLengthCount = currentLineCount;
            }
        }

        private void FormattingCodesCount_Calculate()
        {
            // Match the format code markers
            // RegexOptions.IgnoreCase set because we are allowing user generated format codes which 
            // might include uppercase variations
            MatchCollection matchedCollection = Regex.Matches(Text,
                @"<i>|</i>|<b>|</b>|<u>|</u>|\[i\]|\[/i\]|\[b\]|\[/b\]|\[u\]|\[/u\]", 
                RegexOptions.IgnoreCase);
            // Case is ignored here, so upper and lower case markers are both counted.
            FormattingCodesCount = matchedCollection.Count;
        }

        private void FormattingCodesMismatchCount_Calculate()
        {
            // The result is summed over all six marker pairs and starts from zero each time so
            // counts from a previous text never remain.
            FormattingCodesMismatchCount = 0;
            FormattingCodesMismatchCount += StringHelper.CheckForUnbalancedMarkers(Text, @"<i>", @"</i>");
            FormattingCodesMismatchCount += StringHelper.CheckForUnbalancedMarkers(Text, @"[i]", @"[/i]");
            FormattingCodesMismatchCount += StringHelper.CheckForUnbalancedMarkers(Text, @"<b>", @"</b>");
            FormattingCodesMismatchCount += StringHelper.CheckForUnbalancedMarkers(Text, @"[b]", @"[/b]");
            FormattingCodesMismatchCount += StringHelper.CheckForUnbalancedMarkers(Text, @"<u>", @"</u>");
            FormattingCodesMismatchCount += StringHelper.CheckForUnbalancedMarkers(Text, @"[u]", @"[/u]");
        }

        /// <summary>
        /// Calculates the diff.
        /// </summary>
        private void CalculateDiff()
        {
            // Should happen automatically, but best to be sure
            DiffSlices.Clear();

            // An unchanged text leaves DiffSlices empty, so every bound slice property falls back
            // to an empty string and a transparent brush.
            if (Text == _OriginalText) return;

            // Experimental
            // Probably only "works" with SRT files created
            // on similar OSes, as line spacing may vary
            // between OSes
            //
            String a = _OriginalText.Replace("\n", "¶\n");
            String b = Text.Replace("\n", "¶\n");

            Diff.Item[] diff = Diff.DiffTextLines(a, b, false);

            // Slice keys run 1, 2, 3 and so on without gaps, which is what lets the binding
            // helpers use the slice number directly as a key after checking it against Count.
            int diffSliceCounter = 0;
            // iBuffer is the offset in the marked original just past the last character already
            // emitted, either as unchanged or as deleted text.
            int iBuffer = 0;
            int diffCounter = 0;

            foreach (Diff.Item currentDiff in diff)
            {
                diffCounter ++;

                // Start ------ Add original text that was skipped before delete/insert
                if (currentDiff.StartA > iBuffer)
                {
                    StringBuilder sbNoChanges1Construction = new StringBuilder();
                    for (int i = iBuffer; i < currentDiff.StartA; i++)
                    {
                        sbNoChanges1Construction.Append(a[i]);
                    }

                    diffSliceCounter++;
                    DiffSlices.Add(diffSliceCounter, new DiffSlice(sbNoChanges1Construction.ToString(), DiffSliceType.NoChange));
                }
                // End --------

                // Write the buffer to the end of the last item
                iBuffer = currentDiff.StartA + currentDiff.deletedA;

                // Removed only
                if (currentDiff.deletedA > 0)
                {
                    StringBuilder sbDeleteConstruction = new StringBuilder();
                    for (int i = currentDiff.StartA; i < currentDiff.StartA + currentDiff.deletedA; i++)
                    {
                        sbDeleteConstruction.Append(a[i]);
                    }

                    diffSliceCounter++;
                    // Within a deleted slice the break after the mark is dropped, so a deleted run
                    // stays on one display line with only the "¶" showing where breaks were.
                    DiffSlices.Add(diffSliceCounter, new DiffSlice(sbDeleteConstruction.ToString().Replace("¶\n", "¶"), DiffSliceType.Delete));
                }

                // Added only
                if (currentDiff.insertedB > 0)
                {
                    StringBuilder sbAddConstruction = new StringBuilder();
                    for (int i = currentDiff.StartB; i < currentDiff.StartB + currentDiff.insertedB; i++)
                    {
                        sbAddConstruction.Append(b[i]);
                    }

                    diffSliceCounter++;
                    // Added slices keep "¶\n" as it is, so added line breaks still break the
                    // displayed text.
                    DiffSlices.Add(diffSliceCounter, new DiffSlice(sbAddConstruction.ToString(), DiffSliceType.Add));
                }                

                // After the final diff item, we need to output any original text to end
                if (diffCounter == diff.Count())
                {
                    StringBuilder sbNoChanges2Construction = new StringBuilder();
                    for (int i = iBuffer; i < a.Count(); i++)
                    {
                        sbNoChanges2Construction.Append(a[i]);
                    }

                    diffSliceCounter++;
                    DiffSlices.Add(diffSliceCounter, new DiffSlice(sbNoChanges2Construction.ToString(), DiffSliceType.NoChange));
                }
            }
        }

        #region Diff Slice Workaround

        /// <summary>
        /// Convenience method for the rest of the workaround below
        /// </summary>
        /// <param name="sliceNumber"></param>
        /// <returns></returns>
        private String DiffSliceBindingWorkaround_TextHelper(int sliceNumber)
        {
            // Slice keys start at 1, so any number above Count has no slice; such positions show
            // as empty.
            if (sliceNumber > DiffSlices.Count) return String.Empty;
            return DiffSlices[sliceNumber].Text;
        }

        // This is the best workaround to Binding a dynamic number of elements
        // that I have found so far. 
        // I used 40 as this is probably one over the most lines a user should live with.

        public String DiffSliceBindingWorkaround1_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(1); }
        }

        public String DiffSliceBindingWorkaround2_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(2); }
        }

        public String DiffSliceBindingWorkaround3_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(3); }
        }

        public String DiffSliceBindingWorkaround4_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(4); }
        }

        public String DiffSliceBindingWorkaround5_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(5); }
        }

        public String DiffSliceBindingWorkaround6_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(6); }
        }

        public String DiffSliceBindingWorkaround7_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(7); }
        }

        public String DiffSliceBindingWorkaround8_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(8); }
        }

        public String DiffSliceBindingWorkaround9_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(9); }
        }

        public String DiffSliceBindingWorkaround10_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(10); }
        }

        public String DiffSliceBindingWorkaround11_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(11); }
        }

        public String DiffSliceBindingWorkaround12_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(12); }
        }

        public String DiffSliceBindingWorkaround13_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(13); }
        }

        public String DiffSliceBindingWorkaround14_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(14); }
        }

        public String DiffSliceBindingWorkaround15_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(15); }
        }

        public String DiffSliceBindingWorkaround16_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(16); }
        }

        public String DiffSliceBindingWorkaround17_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(17); }
        }

        public String DiffSliceBindingWorkaround18_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(18); }
        }

        public String DiffSliceBindingWorkaround19_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(19); }
        }

        public String DiffSliceBindingWorkaround20_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(20); }
        }

        public String DiffSliceBindingWorkaround21_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(21); }
        }

        public String DiffSliceBindingWorkaround22_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(22); }
        }

        public String DiffSliceBindingWorkaround23_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(23); }
        }

        public String DiffSliceBindingWorkaround24_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(24); }
        }

        public String DiffSliceBindingWorkaround25_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(25); }
        }

        public String DiffSliceBindingWorkaround26_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(26); }
        }

        public String DiffSliceBindingWorkaround27_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(27); }
        }

        public String DiffSliceBindingWorkaround28_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(28); }
        }

        public String DiffSliceBindingWorkaround29_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(29); }
        }

        public String DiffSliceBindingWorkaround30_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(30); }
        }

        public String DiffSliceBindingWorkaround31_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(31); }
        }

        public String DiffSliceBindingWorkaround32_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(32); }
        }

        public String DiffSliceBindingWorkaround33_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(33); }
        }

        public String DiffSliceBindingWorkaround34_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(34); }
        }

        public String DiffSliceBindingWorkaround35_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(35); }
        }

        public String DiffSliceBindingWorkaround36_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(36); }
        }

        public String DiffSliceBindingWorkaround37_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(37); }
        }

        public String DiffSliceBindingWorkaround38_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(38); }
        }

        public String DiffSliceBindingWorkaround39_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(39); }
        }

        public String DiffSliceBindingWorkaround40_Text
        {
            get { return DiffSliceBindingWorkaround_TextHelper(40); }
        }

        /// <summary>
        /// Convenience method for the rest of the workaround below
        /// </summary>
        /// <param name="sliceNumber"></param>
        /// <returns></returns>
        private Brush DiffSliceBindingWorkaround_ColorHelper(int sliceNumber)
        {
            // Positions with no slice get a transparent brush so unused bound elements stay
            // invisible; unchanged slices are white, deleted pink and added blue.
            if (sliceNumber > DiffSlices.Count) return Brushes.Transparent;

            switch (DiffSlices[sliceNumber].Type)
            {
                case DiffSliceType.Delete:
                    return Brushes.LightPink;
                case DiffSliceType.Add:
                    return Brushes.LightBlue;
                default:
                    return Brushes.White;
            }
        }

        public Brush DiffSliceBindingWorkaround1_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(1); }
        }

        public Brush DiffSliceBindingWorkaround2_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(2); }
        }

        public Brush DiffSliceBindingWorkaround3_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(3); }
        }

        public Brush DiffSliceBindingWorkaround4_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(4); }
        }

        public Brush DiffSliceBindingWorkaround5_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(5); }
        }

        public Brush DiffSliceBindingWorkaround6_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(6); }
        }

        public Brush DiffSliceBindingWorkaround7_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(7); }
        }

        public Brush DiffSliceBindingWorkaround8_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(8); }
        }

        public Brush DiffSliceBindingWorkaround9_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(9); }
        }

        public Brush DiffSliceBindingWorkaround10_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(10); }
        }

        public Brush DiffSliceBindingWorkaround11_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(11); }
        }

        public Brush DiffSliceBindingWorkaround12_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(12); }
        }

        public Brush DiffSliceBindingWorkaround13_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(13); }
        }

        public Brush DiffSliceBindingWorkaround14_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(14); }
        }

        public Brush DiffSliceBindingWorkaround15_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(15); }
        }

        public Brush DiffSliceBindingWorkaround16_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(16); }
        }

        public Brush DiffSliceBindingWorkaround17_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(17); }
        }

        public Brush DiffSliceBindingWorkaround18_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(18); }
        }

        public Brush DiffSliceBindingWorkaround19_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(19); }
        }

        public Brush DiffSliceBindingWorkaround20_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(20); }
        }

        public Brush DiffSliceBindingWorkaround21_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(21); }
        }
        public Brush DiffSliceBindingWorkaround22_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(22); }
        }

        public Brush DiffSliceBindingWorkaround23_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(23); }
        }

        public Brush DiffSliceBindingWorkaround24_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(24); }
        }

        public Brush DiffSliceBindingWorkaround25_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(25); }
        }

        public Brush DiffSliceBindingWorkaround26_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(26); }
        }

        public Brush DiffSliceBindingWorkaround27_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(27); }
        }

        public Brush DiffSliceBindingWorkaround28_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(28); }
        }

        public Brush DiffSliceBindingWorkaround29_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(29); }
        }

        public Brush DiffSliceBindingWorkaround30_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(30); }
        }

        public Brush DiffSliceBindingWorkaround31_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(31); }
        }

        public Brush DiffSliceBindingWorkaround32_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(32); }
        }

        public Brush DiffSliceBindingWorkaround33_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(33); }
        }

        public Brush DiffSliceBindingWorkaround34_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(34); }
        }

        public Brush DiffSliceBindingWorkaround35_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(35); }
        }

        public Brush DiffSliceBindingWorkaround36_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(36); }
        }

        public Brush DiffSliceBindingWorkaround37_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(37); }
        }

        public Brush DiffSliceBindingWorkaround38_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(38); }
        }

        public Brush DiffSliceBindingWorkaround39_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(39); }
        }

        public Brush DiffSliceBindingWorkaround40_Color
        {
            get { return DiffSliceBindingWorkaround_ColorHelper(40); }
        }

        #endregion Diff Slice Workaround

        #endregion Calculation Operations for Cached Text Statistics

        #region List-based Statistics

        /// <summary>
        /// Sets list-related calculations
        /// </summary>
        /// <remarks>
        /// This is called during save to batch up the CPU intensive calcaluations
        /// rather than recalculating for ever set to a list member.
        /// </remarks>
        /// <param name="positionInTime">The position in time.</param>
        /// <param name="previous">The previous.</param>
        /// <param name="timeSincePrevious">The time since previous.</param>
        /// <param name="isTouching">if set to <c>true</c> [is touching].</param>
        /// <param name="isOverlapping">if set to <c>true</c> [is overlapping].</param>
        public void UpdateListStatistics(int positionInTime, SubtitleItem previous, TimeSpan timeSincePrevious, bool isTouching, bool isOverlapping)
        {
            // Only PositionInTime notifies bindings and the parent when it changes; Previous,
            // TimeSincePrevious, IsTouching and IsOverlapping are set silently and reach the
            // display through the next full notification.
            this.PositionInTime = positionInTime;
            this.Previous = previous;
            this.TimeSincePrevious = timeSincePrevious;
            this.IsTouching = isTouching;
            this.IsOverlapping = isOverlapping;
        }

        public void UpdateListStatistics_TillFollowing(SubtitleItem following, TimeSpan timeTillFollowing)
        {
            // Following and TimeTillFollowing are set silently, the same as the other neighbour
            // values.
            this.Following = following;
            this.TimeTillFollowing = timeTillFollowing;
        }

        public int PositionInTime
        {
            get { return this._PositionInTime; }
            private set
            {
                // A changed position can change IsOutOfOrder and the summary text, so bindings are
                // refreshed only when the value really differs.
                if (this._PositionInTime != value)
                {
                    this._PositionInTime = value;
                    this.AlertParentOfChanges();
                    this.NotifyPropertyChanged_All();
                }
            }
        }

        public string PositionSummaryString
        {
            get
            {
                // Don't show redundant information when
                // "PositionInTime (PositionInFile)" is the same
                if ((PositionInTime == PositionEncounteredInFile) &&
                    (PositionInTime == PositionMarkedInFile))
                {
                    return PositionInTime.ToString();
                }

                return PositionInTime.ToString()
                    + " (" + PositionMarkedInFile.ToString() + "/" + PositionEncounteredInFile.ToString() + ")";
            }
        }

        public SubtitleItem Previous
        {
            get { return this._Previous; }
            private set
            {
                this._Previous = value;
            }
        }

        public TimeSpan TimeSincePrevious
        {
            get { return this._TimeSincePrevious; }
            private set
            {
                this._TimeSincePrevious = value;
            }
        }

        public SubtitleItem Following
        {
            get { return this._Following; }
            private set
            {
                this._Following = value;
            }
        }

        public TimeSpan TimeTillFollowing
        {
            get { return this._TimeTillFollowing; }
            private set
            {
                this._TimeTillFollowing = value;
            }
        }
        // Same timing, but not the same value
        public bool IsTouching
        {
            get { return this._IsTouching; }
            set
            {
                this._IsTouching = value;
            }
        }

        // Different timing slightly overlapping

        public bool IsOverlapping
        {
            get { return this._IsOverlapping; }
            set
            {
                this._IsOverlapping = value;
            }
        }

        /// <summary>
        /// Returns true if this item appears in a different time order position than
        /// what the user expects and the player will  as saved out in the current order
        /// </summary>
        /// <value><c>true</c> if this instance is out of order; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// It is different from overlapping, in that an item A might be or might
        /// not be perfect start 1, end 2, start 3, etc. 
        /// or B might fit in between to properly overlap/shorten/or outright eliminate
        /// it.
        /// Because potentially one very long subtitle might actually overlap
        /// two or three or four subtitles, this uses comparison for out of order
        /// and not number of overlaps.  
        /// Example:  1->10,2->3,4->5,6->7,8->9 these subtitles are all helpful
        ///                     but single subtitle 10->11 makes all but the first
        ///                     out of order
        /// Example:  1->2,3->4,5->6,7->8,9->10
        ///                     inserting an item 0->11 would simply replace the rest
        /// </remarks>
        public bool IsOutOfOrder
        {
            get
            {
                // A position below 1 means the list order has not been assigned, and such an item
                // is always treated as out of order.
                if (this.PositionInTime < 1) return true;
                if (this.PositionEncounteredInFile != this.PositionInTime) return true;
                if (this.PositionMarkedInFile != this.PositionInTime) return true;

                return false;
            }
        }

        public bool IsTimingTooShort
        {
            get
            {
                // The comparison is strict, so a duration exactly equal to the configured limit is
                // not too short. A negative duration is always below a positive limit.
                if (TimeCodeDuration < TimeSpan.FromMilliseconds(Properties.Settings.Default.HeuristicsItemTooShort))
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsTimingTooShortValue(int tooShortInMilliseconds)
        {
            // Zero and negative limits are refused because every duration compared against them
            // would give a meaningless result.
            if (tooShortInMilliseconds < 1)
            {
                throw new ArgumentOutOfRangeException("Value must be greater than zero.");
            }

            if (TimeCodeDuration < TimeSpan.FromMilliseconds(tooShortInMilliseconds))
            {
                return true;
            }

            return false;
        }

        public bool IsTimingTooLong
        {
            get
            {
                // Strict comparison, so a duration exactly equal to the configured limit is not
                // too long.
                if (TimeCodeDuration > TimeSpan.FromMilliseconds(Properties.Settings.Default.HeuristicsItemTooLong))
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsTimingTooLongValue(int tooLongInMilliseconds)
        {
            // Zero and negative limits are refused in the same way as for the too-short check.
            if (tooLongInMilliseconds < 1)
            {
                throw new ArgumentOutOfRangeException("Value must be greater than zero.");
            }

            if (TimeCodeDuration > TimeSpan.FromMilliseconds(tooLongInMilliseconds))
            {
                return true;
            }

            return false;
        }
        #endregion List-based Statistics

        #region TimeCode Operations

        /// <summary>
        /// Converts from a C# TimeSpan to an Srt (SubRip Subtitle) style
        /// timecode string.
        /// </summary>
        /// <param name="TimeCode"></param>
        /// <returns></returns>
        public static String TimeCodeToSrtString(TimeSpan TimeCode)
        {
            String srtString = String.Empty;

            // Correct "00:01.2 Second" Usability
            srtString += TimeCode.Hours.ToString("00") + ":";
            srtString += TimeCode.Minutes.ToString("00") + ":";
            srtString += TimeCode.Seconds.ToString("00") + ",";
            // Milliseconds are always three digits, so 5 ms is written as "005".
            srtString += TimeCode.Milliseconds.ToString("000");

            return srtString;
        }

        /// <summary>
        /// Converts from an Srt (SubRip Subtitle) style
        /// timecode string to a C# TimeSpan.
        /// </summary>
        /// <param name="SrtTimeCodeStr"></param>
        /// <returns></returns>
        public static TimeSpan SrtStringToTimeCode(String SrtTimeCodeStr)
        {
            TimeSpan timeCode = new TimeSpan(0);

            // Example: 00:00:12,080 (hh mm ss mss)
            String SrtTimeRegex =
                @"(?<Hours>\d{2}):(?<Minutes>\d{2}):(?<Seconds>\d{2}),(?<Milliseconds>\d{3})";

            Match matchedElements =
                Regex.Match(SrtTimeCodeStr, SrtTimeRegex, RegexOptions.CultureInvariant);

            // Text with no match raises InvalidDataException rather than returning zero, so
            // callers can tell bad input from a zero time.
            if (matchedElements.Success == false)
            {
                throw new InvalidDataException("String was not an Srt Time Code");
            }

            Group TimeCodeHours = matchedElements.Groups["Hours"];

            if (TimeCodeHours.Success)
            {
                // Each part is added separately, so out-of-range parts still add up. Example:
                // "00:01:02,500" gives 62.5 seconds, and "00:75:00,000" gives 1 h 15 min.
                timeCode +=
                    TimeSpan.FromHours(Convert.ToInt32(TimeCodeHours.Value.Trim()));
            }
            else
            {
                throw new InvalidDataException("Hours not found in Srt Time Code");
            }

            Group TimeCodeMinutes = matchedElements.Groups["Minutes"];

            if (TimeCodeMinutes.Success)
            {
                timeCode +=
                    TimeSpan.FromMinutes(Convert.ToInt32(TimeCodeMinutes.Value.Trim()));
            }
            else
            {
                throw new InvalidDataException("Minutes not found in Srt Time Code");
            }

            Group TimeCodeSeconds = matchedElements.Groups["Seconds"];

            if (TimeCodeSeconds.Success)
            {
                timeCode +=
                    TimeSpan.FromSeconds(Convert.ToInt32(TimeCodeSeconds.Value.Trim()));
            }
            else
            {
                throw new InvalidDataException("Seconds not found in Srt Time Code");
            }

            Group TimeCodeMilliseconds = matchedElements.Groups["Milliseconds"];

            if (TimeCodeMilliseconds.Success)
            {
                timeCode +=
                    TimeSpan.FromMilliseconds(Convert.ToInt32(TimeCodeMilliseconds.Value.Trim()));
            }
            else
            {
                throw new InvalidDataException("Milliseconds not found in Srt Time Code");
            }

            return timeCode;
        }

        #endregion TimeCode Operations

        #region Text Operations

        private static String ConvertToInternalTextFormat(String OriginalText)
        {
            String returnText = String.Empty;

            // "\r\n" must be replaced before a lone "\r", otherwise each CRLF would turn into two
            // line breaks.
            returnText = OriginalText.Replace("\r\n", "\n");
            returnText = returnText.Replace("\r", "\n");

            return returnText;
        }

        private static String ConvertToNativePlatformTextFormat(String OriginalText)
        {
            String returnText = String.Empty;

            // Inverse of the internal format, used only for display and editing; the stored text
            // keeps "\n".
            returnText = OriginalText.Replace("\n", Environment.NewLine);

            return returnText;
        }

        /// <summary>
        /// Returns an Srt (SubRip Subtitle) representation of the item
        /// in string format using "\r\n" line breaks between the entries
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override String ToString()
        {
            StringBuilder returnBuilder = new StringBuilder();
            String crlfString = "\r\n";

            // The entry number written is PositionInTime, not either of the file positions.
            returnBuilder.Append(PositionInTime + crlfString);
            returnBuilder.Append(this.TimeCodeStartAsString + " --> " +
                this.TimeCodeEndAsString + crlfString);
            // The stored text keeps its internal "\n" breaks here; only the lines around it use
            // "\r\n". The trailing blank line separates this entry from the next.
            returnBuilder.Append(this.Text + crlfString + crlfString);

            return returnBuilder.ToString();
        }

        #endregion Text Operations

        #region Comparison Operations for IComparable<SubtitleItem>

        /// <summary>
        /// Sortable a list of SubtitleItem based on TimeCodeStart
        /// </summary>
        /// <param name="other">Member to compare against.</param>
        /// <returns>Returns a positive value if a > b, negative if a smaller, 0 if equal</returns>
        public int CompareTo(SubtitleItem other)
        {
            // Order is by start time first, then end time, then position encountered in the file,
            // so two items only compare equal when all three match and sorting gives the same
            // result on every run.
            if (this.TimeCodeStart != other.TimeCodeStart)
                return this.TimeCodeStart.CompareTo(other.TimeCodeStart);

            // This condition should not be true for the typical use case where the user is sorting
            // on TimeCodeStart, but it might be useful if sorting on TimeCodeEnd
            if (this.TimeCodeEnd != other.TimeCodeEnd)
                return this.TimeCodeEnd.CompareTo(other.TimeCodeEnd);

            return this.PositionEncounteredInFile.CompareTo(other.PositionEncounteredInFile);
        }

        #endregion Comparison Operations for IComparable<SubtitleItem>

        #region Delegates and Events

        /// <summary>
        /// Gets notification that the value has changed.
        /// </summary>
        /// <remarks>
        /// Very important for databinding, as this is the only
        /// way SubtitleItem's member fields ever know they have
        /// changed and should be updated.
        /// </remarks>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each name passed in must match a public property name exactly; a misspelt or renamed
        /// property is not refreshed and raises no error.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Notifies any element that is bound that all values
        /// should be refreshed and redrawn accordingly.
        /// </summary>
        /// <remarks>
        /// The list will not be refreshed unless the ListView
        /// is redrawn, so in practice this is called after any
        /// time a value changes or for certain Parent. calls
        /// that change list-wide statistics.
        /// </remarks>
        private void NotifyPropertyChanged_All()
        {
            // It would be possible to be more selective about which ones to notify,
            // but not worth the minor optimization
            NotifyPropertyChanged("IsModified");
            NotifyPropertyChanged("IsStartTimeModified");
            NotifyPropertyChanged("IsEndTimeModified");
            NotifyPropertyChanged("IsTextModified");
            NotifyPropertyChanged("Text");
            NotifyPropertyChanged("NativeText");
            NotifyPropertyChanged("NativeOriginalText");
            NotifyPropertyChanged("TextWithFormatCodesRemoved");
            NotifyPropertyChanged("CharacterCount");
            NotifyPropertyChanged("LineCount");
            NotifyPropertyChanged("MaxLineLengthCount");
            NotifyPropertyChanged("FormattingCodesCount");
            NotifyPropertyChanged("FormattingCodesMismatchCount");
            NotifyPropertyChanged("TimeCodeStart");
            NotifyPropertyChanged("TimeCodeStartAsString");
            NotifyPropertyChanged("OriginalTimeCodeStartAsString");
            NotifyPropertyChanged("TimeCodeEnd");
            NotifyPropertyChanged("TimeCodeEndAsString");
            NotifyPropertyChanged("OriginalTimeCodeEndAsString");
            NotifyPropertyChanged("TimeCodeDuration");
            NotifyPropertyChanged("PositionSummaryString");
            NotifyPropertyChanged("PositionInTime");
            NotifyPropertyChanged("PositionEncounteredInFile");
            NotifyPropertyChanged("PositionMarkedInFile");
            NotifyPropertyChanged("TimeSincePrevious");
            NotifyPropertyChanged("TimeTillFollowing");
            NotifyPropertyChanged("IsTouching");
            NotifyPropertyChanged("IsOverlapping");
            NotifyPropertyChanged("IsOutOfOrder");
            NotifyPropertyChanged("IsNegativeDuration");

            // This is a workaround for the fact I can't get
            // Binding to an infinite list of source values
            // or a DataTemplate to work right, so I really just
            // wanted them to be immutable anyhow.
            NotifyPropertyChanged("DiffSliceBindingWorkaround1_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround2_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround3_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround4_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround5_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround6_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround7_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround8_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround9_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround10_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround11_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround12_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround13_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround14_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround15_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround16_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround17_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround18_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround19_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround20_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround21_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround22_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround23_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround24_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround25_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround26_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround27_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround28_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround29_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround30_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround31_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround32_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround33_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround34_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround35_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround36_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround37_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround38_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround39_Text");
            NotifyPropertyChanged("DiffSliceBindingWorkaround40_Text");

            // The colour slots must be refreshed together with the text slots so each slice keeps
            // the colour that matches its type.
            NotifyPropertyChanged("DiffSliceBindingWorkaround1_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround2_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround3_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround4_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround5_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround6_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround7_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround8_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround9_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround10_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround11_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround12_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround13_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround14_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround15_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround16_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround17_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround18_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround19_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround20_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround21_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround22_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround23_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround24_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround25_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround26_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround27_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround28_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround29_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround30_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround31_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround32_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround33_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround34_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround35_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround36_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround37_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround38_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround39_Color");
            NotifyPropertyChanged("DiffSliceBindingWorkaround40_Color");
        }

        #endregion Delegates and Events
    }
}
