/*
 * Parses SRT block headers, turns text encodings into display labels, splits subtitle text and
 * counts unbalanced formatting markers, and wraps the standard open and save file dialogs. A match
 * of SrtFormatRegex-style header text goes to ParseSrtMatch, which reads the index and hands each
 * time code to ParseSrtTime; that method sums the hours, minutes, seconds and milliseconds into a
 * TimeSpan. Either method throws ArgumentException when a part is missing.
 * CheckForUnbalancedMarkers builds on SplitStringWithSeparator, splitting first on the end marker
 * and then on the start marker. Each dialog helper returns null when the user cancels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using SubHubWpf.Support;
using Encoding = System.Text.Encoding;

namespace SubHubWpf
{
    /// <summary>
    /// Holder for the parsed items from a single Subtitle block parsed by the Regex
    /// </summary>
    internal class SrtParsedItem
    {
        /// <summary>
        /// Matches only the header of one SRT block: the index digits, a newline in Windows, Linux
        /// or Mac style, then two hh:mm:ss,mmm time codes joined by exactly " --&gt; ", then
        /// another newline. The subtitle text lines that follow are not captured.
        /// </summary>
        public static String SrtRegexFormat = @"(?<Position>\d+)(\r\n|\r|\n)(?<TimeCodeStart>\d{2}:\d{2}:\d{2},\d{3}) --> (?<TimeCodeEnd>\d{2}:\d{2}:\d{2},\d{3})(\r\n|\r|\n)";
        /// <summary>
        /// Example: "01:02:03,450" yields Hours 1, Minutes 2, Seconds 3 and Milliseconds 450, which
        /// ParseSrtTime sums to 1:02:03.450.
        /// </summary>
        public static String SrtTimeCodeRegexFormat = @"(?<Hours>\d{2}):(?<Minutes>\d{2}):(?<Seconds>\d{2}),(?<Milliseconds>\d{3})";
        public int _Position;
        public TimeSpan _Start;
        public TimeSpan _End;

        public SrtParsedItem(int position, TimeSpan start, TimeSpan end)
        {
            _Position = position;
            _Start = start;
            _End = end;
        }

        /// <summary>
        /// All three groups are required by SrtRegexFormat, so a successful match of that pattern
        /// always has them. The Success checks only throw for a match made with some other pattern.
        /// </summary>
        public static SrtParsedItem ParseSrtMatch(Match theMatch)
        {
            Int32 position = 0;
            TimeSpan start;
            TimeSpan end;

            var temp = theMatch.Groups["Position"];
            if (temp.Success)
            {
                // The \d+ group has no length limit, so an index too large for Int32 makes
                // Convert.ToInt32 throw OverflowException.
                position = Convert.ToInt32(temp.Value.Trim());
            }
            else
            {
                throw new ArgumentException("Srt Position could not be parsed.");
            }

            temp = theMatch.Groups["TimeCodeStart"];
            if (temp.Success)
            {
                start = ParseSrtTime(temp.ToString());
            }
            else
            {
                throw new ArgumentException("Srt TimeCodeStart could not be parsed.");
            }

            temp = theMatch.Groups["TimeCodeEnd"];
            if (temp.Success)
            {
                end = ParseSrtTime(temp.ToString());
            }
            else
            {
                throw new ArgumentException("Srt TimeCodeEnd could not be parsed.");
            }

            return new SrtParsedItem(position, start, end);
        }

        /// <summary>
        /// The pattern is not anchored, so the first time code found inside a longer string is
        /// used. The fields are not range-checked; each one is added as its own span, so
        /// "00:75:00,000" becomes 1 hour 15 minutes.
        /// </summary>
        public static TimeSpan ParseSrtTime(String SrtTimeCodeStr)
        {
            var time = new TimeSpan(0);
            Match m = Regex.Match(SrtTimeCodeStr, SrtTimeCodeRegexFormat, RegexOptions.CultureInvariant);
            if (!m.Success)
            {
                throw new ArgumentException("String was not an Srt Time Code");
            }
            var temp = m.Groups["Hours"];
            if (temp.Success)
            {
                time += TimeSpan.FromHours(Convert.ToInt32(temp.Value.Trim()));
            }
            else
            {
                throw new ArgumentException("Hours not found in Srt Time Code");
            }
            temp = m.Groups["Minutes"];
            if (temp.Success)
            {
                time += TimeSpan.FromMinutes(Convert.ToInt32(temp.Value.Trim()));
            }
            else
            {
                throw new ArgumentException("Minutes not found in Srt Time Code");
            }
            temp = m.Groups["Seconds"];
            if (temp.Success)
            {
                time += TimeSpan.FromSeconds(Convert.ToInt32(temp.Value.Trim()));
            }
            else
            {
                throw new ArgumentException("Seconds not found in Srt Time Code");
            }
            temp = m.Groups["Milliseconds"];
            if (temp.Success)
            {
                time += TimeSpan.FromMilliseconds(Convert.ToInt32(temp.Value.Trim()));
            }
            else
            {
                throw new ArgumentException("Milliseconds not found in Srt Time Code");
            }
            return time;
        }
    }

    [ValueConversion(typeof(Encoding), typeof(string))]
    public class FileEncodingConverter : IValueConverter
    {
        /// <summary>
        /// The checks compare references against the static Encoding instances. A different
        /// instance of an equivalent encoding falls through to its EncodingName. Encoding.Default
        /// is tested before UTF8, so if both are the same instance the label is ANSI.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A bound value that is not an Encoding throws InvalidCastException here. A null value
            // passes the cast and yields an empty string.
            var encoding = (Encoding) value;

            if (encoding == null)
            {
                return string.Empty;
            }
            else if (encoding == Encoding.Default)
            {
                return "ANSI";
            }
            else if (encoding == Encoding.UTF8)
            {
                return "UTF-8";
            }
            else if (encoding == Encoding.Unicode)
            {
                return "UTF-16";
            }
            else if (encoding == Encoding.BigEndianUnicode)
            {
                return "UTF-16BE";
            }
            else if (encoding == Encoding.UTF32)
            {
                return "UTF-32";
            }

            // we're assuming it's an alternate code page
            return encoding.EncodingName;
        }

        /// <summary>
        /// The converter is one-way only; a two-way binding that writes back throws here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Helper class for what's shown in the Dir tree, icons and image views
    /// </summary>
    public enum DirTreeNodeIconType
    {
        NetworkShare,
        Drive,
        FolderWithSubtitles,
        FolderWithSubtitlesWithErrors,
        Folder
    }

    /// <summary>
    /// Helper holder for the diff logic
    /// </summary>
    public enum DiffSliceType
    {
        NoChange,
        Add,
        Delete
    }
}

namespace SubHubWpf.Support
{
    /// <summary>
    /// Little helper for formatting strings
    /// </summary>
    class StringHelper
    {
        /// <summary>
        /// Splits a string along a match and retains the separator
        /// </summary>
        /// <param name="theStringToSplit">The string to split</param>
        /// <param name="separator">The string to break a apart on</param>
        public static List<string> SplitStringWithSeparator(string theStringToSplit, string separator)
        {
            // Each separator stays attached to the end of the piece before it, and matching is
            // ordinal and ignores case. Example: "a</i>b</I>c" split on "</i>" gives "a</i>",
            // "b</I>", "c". An empty input gives an empty list, and a null input throws when
            // Length is read.
            List<string> listToReturn = new List<string>();

            string CopyOfString = theStringToSplit;

            while (CopyOfString.Length > 0)
            {
                int PositionOfSeparator = CopyOfString.IndexOf(separator, StringComparison.OrdinalIgnoreCase);
                if (PositionOfSeparator == -1)
                {
                    listToReturn.Add(CopyOfString);
                    CopyOfString = string.Empty;
                }
                else
                {
                    string StringToAdd = CopyOfString.Substring(0, PositionOfSeparator + separator.Length);
                    listToReturn.Add(StringToAdd);
                    CopyOfString = CopyOfString.Substring(PositionOfSeparator + separator.Length);
                }
            }

            return listToReturn;
        }

        /// <summary>
        /// Returns a count of problems, not a yes or no. Example with "&lt;i&gt;" and "&lt;/i&gt;":
        /// "&lt;i&gt;a&lt;/i&gt;&lt;i&gt;b" splits into "&lt;i&gt;a&lt;/i&gt;" (balanced, 0) and
        /// "&lt;i&gt;b" (open, 1), for a total of 1. "&lt;i&gt;&lt;i&gt;a&lt;/i&gt;" scores 2, and
        /// "a&lt;/i&gt;" scores 1.
        /// </summary>
        public static int CheckForUnbalancedMarkers(string textToCheck, string startMarker, string endMarker)
        {
            int errorCount = 0;
            // After this split, every piece except possibly the last ends with one end marker, so
            // each piece is judged on its own.
            var pieces = SplitStringWithSeparator(textToCheck, endMarker);
            foreach (var piece in pieces)
            {
                // A split piece holds at most one start marker, at its end, so the count below
                // equals the number of start markers in the piece.
                var startPieces = SplitStringWithSeparator(piece, startMarker);
                var startMarkerCount = 0;
                foreach (var startPiece in startPieces)
                {
                    // Case is ignored here as in the split above, so "<I>" counts as "<i>".
                    if (startPiece.IndexOf(startMarker, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        startMarkerCount++;
                    }
                }

                // A closing marker with no opener in its piece is counted as one error.
                if (startMarkerCount == 0 && piece.IndexOf(endMarker, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    errorCount++;
                }

                // Only the last piece can lack an end marker, so this catches a single opener that
                // is never closed.
                if (startMarkerCount == 1 && piece.IndexOf(endMarker, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    errorCount++;
                }
                else if (startMarkerCount > 1)
                {
                    // Several openers before one closer all count as errors, whether or not the
                    // piece is closed.
                    errorCount += startMarkerCount;
                }
            }

            return errorCount;
        }
    }

    class DialogHelper
    {
        /// <summary>
        /// Directory chooser templat
        /// </summary>
        public static string ChooseFolderDialog()
        {
            return ChooseFolderDialog(string.Empty);
        }

        /// <summary>
        /// Folder dialog with an initial path preset
        /// </summary>
        /// <param name="InitialPath"></param>
        public static string ChooseFolderDialog(string InitialPath)
        {
            string directory = null;

            // An open-file dialog stands in for a folder picker. Turning off CheckFileExists and
            // preselecting a placeholder name lets the user accept while inside a folder. The
            // filter keeps real files out of the list.
            var dlg = new Microsoft.Win32.OpenFileDialog();
            if (!string.IsNullOrEmpty(InitialPath))
            {
                dlg.InitialDirectory = InitialPath;
            }
            dlg.Title = "Please choose a folder";
            dlg.CheckFileExists = false;
            dlg.FileName = "[Select a Folder…]";
            dlg.Filter = "Folders|no.files";
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                // The placeholder file name is discarded, leaving the folder the user had open
                // when they confirmed.
                directory = System.IO.Path.GetDirectoryName(dlg.FileName);
            }

            return directory;
        }

        public static string OpenSrtFileDialog()
        {
            return OpenSrtFileDialog(string.Empty);
        }

        public static string OpenSrtFileDialog(string InitialPath)
        {
            string filePath = null;
            var dlg = new Microsoft.Win32.OpenFileDialog();
            if (!string.IsNullOrEmpty(InitialPath))
            {
                dlg.InitialDirectory = InitialPath;
            }
            dlg.Filter = "SRT files (*.srt)|*.srt";
            // ShowDialog returns a nullable bool, so only an explicit true is treated as a
            // confirmed choice.
            bool? dialogResult = dlg.ShowDialog();
            if (dialogResult == true)
            {
                filePath = dlg.FileName;
            }
            return filePath;
        }

        public static string SaveSrtFileDialog(string defaultFileName)
        {
            string filePath = null;

            var dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = defaultFileName;
            dlg.DefaultExt = ".srt";
            dlg.Filter = "SRT files (*.srt)|*.srt";
            dlg.AddExtension = true;
            // AddExtension appends .srt when the user types a name without it. OverwritePrompt
            // asks before an existing file is replaced.
            dlg.OverwritePrompt = true;
            dlg.ValidateNames = true;
            var dialogResult = dlg.ShowDialog();
            if (dialogResult == true)
            {
                filePath = dlg.FileName;
            }

            return filePath;
        }

        public static string SaveHtmlFileDialog(string defaultFileName)
        {
            string filePath = null;

            var dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = defaultFileName;
            dlg.DefaultExt = ".html";
            dlg.Filter = "HTML files (*.html)|*.html";
            dlg.AddExtension = true;
            dlg.OverwritePrompt = true;
            dlg.ValidateNames = true;
            // Like the SRT save dialog, but it defaults to and filters for .html.
            var dialogResult = dlg.ShowDialog();
            if (dialogResult == true)
            {
                filePath = dlg.FileName;
            }

            return filePath;
        }
    }

    /// <summary>
    /// Holds no state and has only an empty public constructor.
    /// </summary>
    class SingleInstance
    {
        public SingleInstance() { }

    }
}
