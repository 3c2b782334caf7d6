/*
 * Holds one SRT subtitle file in memory: the constructor records the path and reads name data
 * (existence, language and year from the file name), Load reads and parses the text into
 * SubtitleItem objects, and Save renumbers, writes and then reloads it. Load, MergeExactRepeats
 * and FixExactOverlaps finish by calling CalculateItemsOrder, which sorts a copy of the items and
 * recomputes the touching, overlapping, out-of-order and invalid-timing counts that Status reads.
 * Edits are tracked in the added, modified and deleted lists and against the encoding and newline
 * type captured at load, which together drive IsModified. A static exporter lays several loaded
 * subtitles side by side in an HTML table with one row per distinct time code. Bound views learn
 * of changes through NotifyPropertyChanged_All, which raises a fixed set of property names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.ComponentModel;
using System.Windows;
using SubHubWpf.Support;
using System.ComponentModel.Design;

namespace SubHubWpf
{
    /// <summary>
    /// Sorting a list of Subtitle objects orders them by full path through CompareTo.
    /// </summary>
    public class Subtitle : IComparable<Subtitle>, INotifyPropertyChanged
    {
        private string _FileFullName;

        public string FileFullName
        {
            get { return _FileFullName; }
            // Changing the path does not rerun ReadFileNameData, so FileInfo, FileShortName,
            // language and year keep describing the old path until that method is called.
            set { _FileFullName = value; NotifyPropertyChanged_All(); }
        }

        private bool _UnloadableFile;
        /// <summary>
        /// Set by ReadFileNameData when the file is missing or its path is too long; Load then
        /// skips reading entirely and leaves the item lists empty.
        /// </summary>
        public bool UnloadableFile
        {
            get { return _UnloadableFile; }
            private set { _UnloadableFile = value; }
        }

        private FileInfo _FileInfo;
        public FileInfo FileInfo
        {
            get { return _FileInfo; }
            private set { _FileInfo = value; }
        }

        private string _FileShortName;
        public string FileShortName
        {
            get { return _FileShortName; }
            private set { _FileShortName = value; }
        }

        private Encoding _RequestedOpenFileEncoding;
        /// <summary>
        /// When set, Load reads with exactly this encoding and skips detection; when null, Load
        /// detects one. If this is non-null, Save overwrites it with FileEncoding after a
        /// successful write.
        /// </summary>
        public Encoding RequestedOpenFileEncoding
        {
            get { return _RequestedOpenFileEncoding; }
            set { _RequestedOpenFileEncoding = value; NotifyPropertyChanged_All(); }
        }

        private Encoding _FileEncoding;
        public Encoding FileEncoding
        {
            get { return _FileEncoding; }
            // Changing this after load makes IsModified true, and Save writes the file with it.
            set { _FileEncoding = value; NotifyPropertyChanged_All(); }
        }

        public string FileEncodingAsString
        {
            // A file that was never loaded has no encoding and shows an empty name.
            get { return _FileEncoding == null ? string.Empty : _FileEncoding.EncodingName; }
        }

        /// <summary>
        /// Encoding captured at the end of Load; IsModified compares FileEncoding against it.
        /// </summary>
        private Encoding _OriginalFileEncoding;

        private NewlineType _FileNewlineType;
        public NewlineType FileNewlineType
        {
            get { return _FileNewlineType; }
            set { _FileNewlineType = value; NotifyPropertyChanged_All(); }
        }

        /// <summary>
        /// Newline type captured at load for the IsModified comparison.
        /// </summary>
        private NewlineType _OriginalFileNewlineType;

        public string FileNewlineTypeString
        {
            get
            {
                if (FileNewlineType == NewlineType.Windows) return "\r\n";
                if (FileNewlineType == NewlineType.Linux) return "\n";
                if (FileNewlineType == NewlineType.Mac) return "\r";
                // Any other value falls back to Windows line endings.
                return "\r\n";
            }
        }

        private DateTime _FileLoadTimeStamp;
        public DateTime FileLoadTimeStamp
        {
            get { return _FileLoadTimeStamp; }
            private set { _FileLoadTimeStamp = value; }
        }

        /// <summary>
        /// True when the encoding or newline type differs from what Load captured, or any item sits
        /// in the added, modified or deleted lists. A null FileEncoding never counts as a change.
        /// </summary>
        public bool IsModified
        {
            get
            {
                if ((_FileEncoding != null) && (_FileEncoding != _OriginalFileEncoding)) return true;
                if (_FileNewlineType != _OriginalFileNewlineType) return true;
                if (ModifiedSubtitleItems.Count > 0) return true;
                if (AddedSubtitleItems.Count > 0) return true;
                if (DeletedSubtitleItems.Count > 0) return true;
                return false;
            }
        }

        private DateTime _FileModDateAtTimeOfLoad;

        public DateTime FileModDateAtTimeOfLoad
        {
            get { return _FileModDateAtTimeOfLoad; }
            private set { _FileModDateAtTimeOfLoad = value; }
        }

        private string _FilmName;

        public string FilmName
        {
            get { return _FilmName; }
            private set { _FilmName = value; }
        }

        private string _FilmLanguage;

        public string FilmLanguage
        {
            get { return _FilmLanguage; }
            private set { _FilmLanguage = value; }
        }

        private int _FilmYear;

        public int FilmYear
        {
            get { return _FilmYear; }
            private set { _FilmYear = value; }
        }

        private ObservableCollection<SubtitleItem> _SubtitleItems;
        public ObservableCollection<SubtitleItem> SubtitleItems
        {
            get { return _SubtitleItems; }
            // Replacing the collection raises no notification, unlike the tracking lists below.
            set { _SubtitleItems = value; }
        }

        /// <summary>
        /// Items edited since load; no method here adds to it, and DeleteItem removes from it.
        /// </summary>
        private List<SubtitleItem> _ModifiedSubtitleItems;
        public List<SubtitleItem> ModifiedSubtitleItems
        {
            get { return _ModifiedSubtitleItems; }
            set { _ModifiedSubtitleItems = value; NotifyPropertyChanged_All(); }
        }

        public int ModifiedSubtitleItemsCount
        {
            get { return ModifiedSubtitleItems.Count; }
        }

        private List<SubtitleItem> _AddedSubtitleItems;
        public List<SubtitleItem> AddedSubtitleItems
        {
            get { return _AddedSubtitleItems; }
            set { _AddedSubtitleItems = value; NotifyPropertyChanged_All(); }
        }

        public int AddedSubtitleItemsCount
        {
            get { return AddedSubtitleItems.Count; }
        }

        private List<SubtitleItem> _DeletedSubtitleItems;
        public List<SubtitleItem> DeletedSubtitleItems
        {
            get { return _DeletedSubtitleItems; }
            set { _DeletedSubtitleItems = value; NotifyPropertyChanged_All(); }
        }

        public int DeletedSubtitleItemsCount
        {
            get { return DeletedSubtitleItems.Count; }
        }

        /// <summary>
        /// Raw text spans the parser could not turn into items: anything before the first timing
        /// match and any block whose text contained "--&gt;". Any entry makes IsSaveable false and
        /// Status report format errors.
        /// </summary>
        private List<string> _SrtParsingErrors;
        public List<string> SrtParsingErrors
        {
            get { return _SrtParsingErrors; }
            set { _SrtParsingErrors = value; }
        }

        public int SrtParsingErrorCount
        {
            get { return SrtParsingErrors.Count; }
        }

        private MainWindowMasterList _ParentMasterList;

        public MainWindowMasterList ParentMasterList
        {
            get { return _ParentMasterList; }
        }

        /// <summary>
        /// Without a requested encoding, Load detects one.
        /// </summary>
        public Subtitle(MainWindowMasterList parentMasterList, string path)
            : this(parentMasterList, path, null)
        {
        }

        /// <summary>
        /// ReadFileNameData runs before the lists exist; its notification reaches no handler
        /// because none can be attached during construction. Nothing is read from the file contents
        /// until Load is called.
        /// </summary>
        public Subtitle(MainWindowMasterList parentMasterList, string path, Encoding requestedOpenFileEncoding)
        {
            _ParentMasterList = parentMasterList;
            _FileFullName = path;
            _RequestedOpenFileEncoding = requestedOpenFileEncoding;

            ReadFileNameData();

            _SubtitleItems = new ObservableCollection<SubtitleItem>();
            _ModifiedSubtitleItems = new List<SubtitleItem>();
            _AddedSubtitleItems = new List<SubtitleItem>();
            _DeletedSubtitleItems = new List<SubtitleItem>();
            _SrtParsingErrors = new List<string>();
        }

        /// <summary>
        /// Refreshes FileInfo, the short name and UnloadableFile from the current path, then pulls
        /// language and year out of the short name.
        /// </summary>
        public void ReadFileNameData()
        {
            // Is srt file present?
            try
            {
                // If the FileInfo constructor throws PathTooLongException, _FileInfo is not
                // assigned, so it stays null on first use, and the file is marked unloadable.
                // Other exceptions propagate to the caller.
                _FileInfo = new System.IO.FileInfo(_FileFullName);
                if (_FileInfo.Exists)
                {
                    _FileShortName = _FileInfo.Name;
                    this.UnloadableFile = false;
                }
                else
                {
                    _FileShortName = FileHelper.GetFileShortNameFromFileFullName(_FileFullName);
                    this.UnloadableFile = true;
                }
            }
            catch (PathTooLongException)
            {
                _FileShortName = FileHelper.GetFileShortNameFromFileFullName(_FileFullName);
                this.UnloadableFile = true;
            }

            // Read film language and year - only non-empty when the file name matches the expected template
            Match theLanguageRegExMatch = Regex.Match(_FileShortName, @"(?<=\.)(?<Language>[^.]+)(\.[Ss][Rr][Tt])$");
            // Language is the last dot-separated segment before a case-insensitive .srt ending,
            // and year the first four digits in parentheses: "Film (1999).en.srt" yields "en" and
            // 1999, while "Film.srt" yields no language because no dot precedes "Film".
            Match theYearRegExMatch = Regex.Match(_FileShortName, @"\((?<Year>\d{4})\)");
            _FilmName = string.Empty;
            _FilmLanguage = string.Empty;
            if (theLanguageRegExMatch.Success)
            {
                Group g = theLanguageRegExMatch.Groups["Language"];
                if (g.Success)
                {
                    _FilmLanguage = g.Value.Trim();
                }
            }
            // A name without a parenthesised year leaves FilmYear at 0.
            _FilmYear = 0;
            if (theYearRegExMatch.Success)
            {
                Group g = theYearRegExMatch.Groups["Year"];
                if (g.Success)
                {
                    _FilmYear = Convert.ToInt32(g.Value.Trim());
                }
            }

            NotifyPropertyChanged_All();
        }

        /// <summary>
        /// Empties the items and all tracking lists; counters, encodings and timestamps keep their
        /// values until Load or CalculateItemsOrder overwrite them.
        /// </summary>
        public void Clear()
        {
            SubtitleItems.Clear();
            ModifiedSubtitleItems.Clear();
            AddedSubtitleItems.Clear();
            DeletedSubtitleItems.Clear();
            SrtParsingErrors.Clear();
        }

        public void Load()
        {            
            // Start from scratch
            Clear();
            
            // Load the lines (or not, if the file is unloadable)
            if (!this.UnloadableFile)
            {
                // Determine file modification date at time of load
                FileInfo.Refresh();
                // Recorded so IsSrtFileModifiedAfterLoad can tell whether the file changed on disk
                // afterwards.
                FileModDateAtTimeOfLoad = FileInfo.LastWriteTime;

                // Load the text file
                string fileContents = string.Empty;
                // Detection only runs when no encoding was requested; a requested encoding always
                // wins.
                if (RequestedOpenFileEncoding == null)
                {
                    FileEncoding = FileHelper.DetermineTextFileEncoding(FileFullName);
                }
                 
                if (RequestedOpenFileEncoding != null)
                {
                    fileContents = File.ReadAllText(FileFullName, RequestedOpenFileEncoding);
                    FileEncoding = RequestedOpenFileEncoding;
                }
                else if (FileEncoding != null)
                {
                    // When detection found an encoding, the text is read with File.ReadAllText's
                    // own handling, which honours a byte order mark and otherwise decodes as
                    // UTF-8, while FileEncoding keeps the detected value for saving.
                    fileContents = File.ReadAllText(FileFullName);
                }
                else
                {
                    // Detection returned null: read with Encoding.Default and record it, so
                    // FileEncoding is never null after a load.
                    fileContents = File.ReadAllText(FileFullName, Encoding.Default);
                    FileEncoding = Encoding.Default;
                }                

                // Detect the newline type of the text file
                _OriginalFileEncoding = FileEncoding;             
                // Detected from the decoded text so Save can write the same line endings back.
                FileNewlineType = FileHelper.DetermineTextNewlineType(fileContents);
                _OriginalFileNewlineType = FileNewlineType;

                // Iterate through the matches
                Int32 subtitleItemPosition = 0;
                Int32 previousStartIndex = 0;
                Int32 currentStartIndex = 0;
                Int32 lastEndOfMatch = 0;
                Int32 fileContentsLength = fileContents.Length;
                Int32 subtitleItemMarkedPosition = 0;
                // Each regex match is one item header, holding its timing and marked number; an
                // item's text is whatever lies between the end of its header and the start of the
                // next match, so each pass closes the item whose header was found on the previous
                // pass.
                Regex reFindSrtItems = new Regex(SrtParsedItem.SrtRegexFormat, RegexOptions.CultureInvariant);

                TimeSpan TimeStart = TimeSpan.Zero;
                TimeSpan TimeEnd = TimeSpan.Zero;
                string TempText = string.Empty;
                // Trace: pass 0 finds the first header and only stores its times; pass 1 finds the
                // second header and emits item 1 from the text between them; when no header
                // remains, the start index becomes the text length so the last item takes the rest
                // of the file, and lastEndOfMatch is pushed past the length to end the loop.
                while (lastEndOfMatch <= fileContentsLength)
                {
                    Match matchSrtTimingInfo = reFindSrtItems.Match(fileContents, lastEndOfMatch);

                    previousStartIndex = currentStartIndex;
                    // A failed match points currentStartIndex at the end of the text so the final
                    // span is still consumed.
                    currentStartIndex = matchSrtTimingInfo.Success ? matchSrtTimingInfo.Index : fileContents.Length;

                    // Pre-SRT header information (byte order marks, etc)
                    if (subtitleItemPosition == 0)
                    {
                        // Text before the first header is kept as a parsing error. With no header
                        // at all, the whole non-empty file lands here and no item is created; an
                        // empty file yields neither.
                        if (currentStartIndex > 0)
                        {
                            TempText = fileContents.Substring(0, currentStartIndex);
                            SrtParsingErrors.Add(TempText);
                        }
                    }
                    // Main body of in-content/between-content tokens (between the times)
                    if (subtitleItemPosition > 0)
                    {
                        // Guards the Substring below, whose length would otherwise be negative.
                        if (currentStartIndex < lastEndOfMatch) throw new IndexOutOfRangeException();

                        TempText = fileContents.Substring(lastEndOfMatch, currentStartIndex - lastEndOfMatch).Trim();
                        // A timing arrow inside the text means the previous header's block did not
                        // parse as one normal item; the whole block from that header up to the
                        // next match is recorded as an error and no item is made.
                        if (TempText.Contains("-->"))
                        {
                            string reallyNotAnSRTItem = fileContents.Substring(previousStartIndex, currentStartIndex - previousStartIndex);
                            SrtParsingErrors.Add(reallyNotAnSRTItem);
                        }
                        else
                        {
                            // subtitleItemPosition is the 1-based order of the block in the file,
                            // and subtitleItemMarkedPosition the number parsed from its header.
                            SubtitleItem srt = new SubtitleItem(this, TimeStart, TimeEnd, TempText, subtitleItemPosition, subtitleItemMarkedPosition);
                            SubtitleItems.Add(srt);
                        }
                    }

                    // Move to the next token
                    if (matchSrtTimingInfo.Success)
                    {
                        SrtParsedItem srtParsedItem = SrtParsedItem.ParseSrtMatch(matchSrtTimingInfo);
                        TimeStart = srtParsedItem._Start;
                        TimeEnd = srtParsedItem._End;
                        subtitleItemMarkedPosition = srtParsedItem._Position;
                        // The next search starts right after this header.
                        lastEndOfMatch = matchSrtTimingInfo.Index + matchSrtTimingInfo.Length;
                    }
                    else
                    {
                        // Pushing past the length fails the while condition after this final pass.
                        lastEndOfMatch = fileContentsLength + 1;
                    }
                    subtitleItemPosition++;
                }

                // Calculate list statistics
                CalculateItemsOrder();
            }
        }

        public void Save()
        {
            // Writes back to the loaded path using the replace-based write.
            Save(FileFullName, true);
        }

        public void Save(String fileName)
        {
            Save(fileName, true);
        }

        /// <summary>
        /// The closing Load rereads FileFullName, not fileName, and rebuilds the items and tracking
        /// lists from disk; exceptions from that reload are not wrapped.
        /// </summary>
        public void Save(String fileName, Boolean safeFileWriting)
        {
            // Build up the srt-formatted file contents in a string
            List<SubtitleItem> sc = SubtitleItems.ToList();
            // Items are written in the order SubtitleItem's comparison gives, not collection
            // order, and renumbered from 1, so numbers read from the file are not kept.
            sc.Sort();
            StringBuilder fileContents = new StringBuilder();
            string newlineAsString = FileNewlineTypeString;
            int fileItemCounter = 0;
            foreach (SubtitleItem scItem in sc)
            {
                fileItemCounter++;
                fileContents.Append(fileItemCounter + newlineAsString);
                fileContents.Append(scItem.TimeCodeStartAsString + " --> " + scItem.TimeCodeEndAsString + newlineAsString);
                // LF characters in the text are replaced with the file's newline string, and each
                // item ends with one empty line.
                fileContents.Append(scItem.Text.Replace("\n", newlineAsString) + newlineAsString + newlineAsString);
            }

            // Write the srt-formatted text to a new file
            try
            {
                // Safe writing first writes a ".new" file, then swaps it in with File.Replace,
                // which keeps the previous content as ".old" until the swap completes. This way
                // the target is never left half written. File.Replace requires the target to exist
                // already, so a new file is written directly.
                if (safeFileWriting && File.Exists(fileName))
                {
                    File.WriteAllText(fileName + ".new", fileContents.ToString(), FileEncoding);
                    File.Replace(fileName + ".new", fileName, fileName + ".old");
                    // File.Replace has already moved the .new file into place, so this only covers
                    // a leftover; File.Delete does not throw for a missing file.
                    File.Delete(fileName + ".new");
                    // Drops the backup once the swap has succeeded.
                    File.Delete(fileName + ".old");
                }
                else
                {
                    File.WriteAllText(fileName, fileContents.ToString(), FileEncoding);
                }

                // Save file encoding after a successful save
                if (RequestedOpenFileEncoding != null)
                {
                    // Keeps a requested encoding in step with the one just written so the reload
                    // decodes the new file with it; a null request stays null and the reload
                    // detects again.
                    if (RequestedOpenFileEncoding != FileEncoding)
                    {
                        RequestedOpenFileEncoding = FileEncoding;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure above, including the .new and .old steps, is wrapped with the
                // target path; the original exception stays as InnerException.
                throw new ApplicationException("Could not save the file:\n" + fileName + "\n\nDetails:", ex);
            }

            // Reload from the (new) file we just saved
            Load();
        }

        /// <summary>
        /// Works on a sorted copy so the bound collection's order is untouched; rank 1 is the first
        /// item in that order.
        /// </summary>
        public void CalculateItemsOrder()
        {
            TouchingItemsCount = 0;
            OverlappingItemsCount = 0;
            OutOfOrderItemsCount = 0;
            InvalidTimingItemsCount = 0;

            List<SubtitleItem> sc = new List<SubtitleItem>(SubtitleItems);
            sc.Sort();
            int positionInSortedFile = 0;
            SubtitleItem siPrev = null;
            TimeSpan thisItemTimeCodeStartMinusPreviousItemEndTime;
            Boolean itemIsTouching = false;
            Boolean itemIsOverlapping = false;
            foreach (SubtitleItem si in sc)
            {
                positionInSortedFile++;
                // Gap from the previous item's end to this start; for the first item it is
                // measured from zero, so an item at 00:00:05 gets a 5 s gap.
                thisItemTimeCodeStartMinusPreviousItemEndTime = (positionInSortedFile > 1) ? si.TimeCodeStart - siPrev.TimeCodeEnd : si.TimeCodeStart;
                itemIsTouching = false;
                itemIsOverlapping = false;
                if (positionInSortedFile > 1)
                {
                    // Touching means back-to-back times. Example: A at 1–2 s and B at 2–4 s: B is
                    // counted, and A, not yet flagged, is flagged and counted too, giving 2. The
                    // flag check keeps this block from counting the previous item a second time.
                    if (si.TimeCodeStart == siPrev.TimeCodeEnd)
                    {
                        itemIsTouching = true;
                        TouchingItemsCount++;
                        if (!siPrev.IsTouching)
                        {
                            siPrev.IsTouching = true;
                            TouchingItemsCount++;
                        }
                    }
                    // Overlaps are counted the same way: the current item always, the previous one
                    // only if its flag was not already set.
                    if (si.TimeCodeStart < siPrev.TimeCodeEnd)
                    {
                        itemIsOverlapping = true;
                        OverlappingItemsCount++;
                        if (!siPrev.IsOverlapping)
                        {
                            siPrev.IsOverlapping = true;
                            OverlappingItemsCount++;
                        }
                    }
                }

                // Count out-of-order entries
                if (si.PositionEncounteredInFile != positionInSortedFile || si.PositionMarkedInFile != positionInSortedFile)
                {
                    // Out of order means either the block's position in the file or its marked
                    // number differs from its sorted rank. Example: blocks 1, 2, 3 where block 2
                    // starts earliest give a count of two, since the first two swap ranks and the
                    // third keeps rank 3.
                    OutOfOrderItemsCount++;
                }

                // static list statistics which are in the SubtitleItems
                si.UpdateListStatistics(positionInSortedFile, siPrev, thisItemTimeCodeStartMinusPreviousItemEndTime, itemIsTouching, itemIsOverlapping);
                
                // static list statistics which straddle the SubtitleItems; the last item has
                // nothing following it
                if (positionInSortedFile > 1) siPrev.UpdateListStatistics_TillFollowing(si, thisItemTimeCodeStartMinusPreviousItemEndTime);
                if (positionInSortedFile == sc.Count) si.UpdateListStatistics_TillFollowing(null, TimeSpan.Zero);

                // Count items which have some timing problem
                if (si.IsNegativeDuration || si.IsOverlapping || si.IsTouching)
                {
                    // Checked after the UpdateListStatistics call above, so it sees whatever flags
                    // that call left on the item.
                    InvalidTimingItemsCount++;
                }

                siPrev = si;
            }
            // The counters have no notifications of their own; this raise refreshes Status and
            // InvalidTimingItemsCount among others.
            NotifyPropertyChanged_All();
        }

        private int _TouchingItemsCount;
        public int TouchingItemsCount
        {
            get { return _TouchingItemsCount; }
            private set { _TouchingItemsCount = value; }
        }

        private int _OverlappingItemsCount;
        public int OverlappingItemsCount
        {
            get { return _OverlappingItemsCount; }
            private set { _OverlappingItemsCount = value; }
        }

        private int _OutOfOrderItemsCount;
        public int OutOfOrderItemsCount
        {
            get { return _OutOfOrderItemsCount; }
            private set { _OutOfOrderItemsCount = value; }
        }

        private int _InvalidTimingItemsCount;
        public int InvalidTimingItemsCount
        {
            get { return _InvalidTimingItemsCount; }
            private set { _InvalidTimingItemsCount = value; }
        }

        public int ItemCount
        {
            get { return SubtitleItems.Count; }
        }

        public int WarningCount
        {
            // Warnings are the problems that do not stop a save.
            get { return InvalidTimingItemsCount + TotalFormattingProblemCount; }
        }

        /// <summary>
        /// Before Load the stored date is the DateTime default, so an existing file compares as
        /// modified. With no FileInfo (path too long) it reports false.
        /// </summary>
        public bool IsSrtFileModifiedAfterLoad
        {
            get
            {
                if (FileInfo == null) return false;
                FileInfo.Refresh();
                if (FileModDateAtTimeOfLoad != FileInfo.LastWriteTime) return true;
                return false;
            }
        }

        public bool FileExists
        {
            get
            {
                if (FileInfo == null) return false;
                // Refresh is needed because FileInfo caches its state from an earlier query.
                FileInfo.Refresh();
                if (!FileInfo.Exists) return false;
                return true;
            }
        }

        //-//-//-//-//-//-//-//-//-//-
        // DETAILED FUNCTIONALITY

        public bool IsUnderlyingFileStillValid
        {
            get
            {
                // Valid means the file still exists and its write time matches the one recorded by
                // Load.
                if (!FileExists) return false;
                if (IsSrtFileModifiedAfterLoad) return false;
                return true;
            }
        }

        /// <summary>
        /// Every distinct start and end time in ascending order; List.Contains makes this quadratic
        /// in the item count.
        /// </summary>
        public List<TimeSpan> GetUniqueTimes()
        {
            List<TimeSpan> allTimes = new List<TimeSpan>();
            foreach (SubtitleItem si in SubtitleItems)
            {
                if (!allTimes.Contains(si.TimeCodeStart)) allTimes.Add(si.TimeCodeStart);
                if (!allTimes.Contains(si.TimeCodeEnd)) allTimes.Add(si.TimeCodeEnd);
            }
            allTimes.Sort();
            return allTimes;
        }

        public List<TimeSpan> GetUniqueStartTimes()
        {
            List<TimeSpan> allTimes = new List<TimeSpan>();
            foreach (SubtitleItem si in SubtitleItems)
            {
                if (!allTimes.Contains(si.TimeCodeStart)) allTimes.Add(si.TimeCodeStart);
            }
            allTimes.Sort();
            return allTimes;
        }

        /// <summary>
        /// Returns items other than the given one whose start or end lies inside the given item's
        /// span, ends inclusive, so touching items count. An item that starts before and ends after
        /// the given one has neither end inside and is not returned.
        /// </summary>
        public List<SubtitleItem> FindTimingOverlaps(SubtitleItem theSubItem)
        {
            List<SubtitleItem> overlaps = new List<SubtitleItem>();
            Boolean add;
            foreach (SubtitleItem si in SubtitleItems)
            {
                add = false;
                if (si == theSubItem)
                {
                    add = false;
                }
                else if ((si.TimeCodeStart >= theSubItem.TimeCodeStart) && (si.TimeCodeStart <= theSubItem.TimeCodeEnd))
                {
                    add = true;
                }
                else if ((si.TimeCodeEnd >= theSubItem.TimeCodeStart) && (si.TimeCodeEnd <= theSubItem.TimeCodeEnd))
                {
                    add = true;
                }
                if (add)
                {
                    overlaps.Add(si);
                }
            }

            return overlaps;
        }

        //-//-//-//-//-//-//-//-//-//-
        // FORMATTING QUERIES

        public int FormattingCodesMismatchCount
        {
            get
            {
                int totalPossibleMismatches = 0;
                foreach (SubtitleItem si in SubtitleItems)
                {
                    totalPossibleMismatches += si.FormattingCodesMismatchCount;
                }
                return totalPossibleMismatches;
            }
        }

        /// <summary>
        /// Only formatting-code mismatches make up this total.
        /// </summary>
        public int TotalFormattingProblemCount
        {
            get
            {
                int total = 0;
                
                total += FormattingCodesMismatchCount;                

                return total;
            }
        }

        /// <summary>
        /// Parsing errors, an empty item list or no encoding (never loaded) each block saving.
        /// </summary>
        public bool IsSaveable
        {
            get
            {
                if (SrtParsingErrorCount > 0) return false;
                if (SubtitleItems.Count == 0) return false;
                if (_FileEncoding == null) return false;

                return true;
            }
        }

        public bool IsModifiedAndSaveable
        {
            get
            {
                if (!IsModified) return false;
                if (!IsSaveable) return false;

                return true;
            }
        }

        /// <summary>
        /// Without a FileInfo (path too long) the directory is derived from the path string.
        /// </summary>
        public string ParentDirectoryName
        {
            get
            {
                if (FileInfo == null) return FileHelper.GetParentDirFromFileFullName(FileFullName);
                return FileInfo.DirectoryName;
            }
        }

        /// <summary>
        /// Joins back-to-back items with identical non-empty text, except the placeholder text, by
        /// stretching the first to the second's end and deleting the second; pairs come from a
        /// sorted copy.
        /// </summary>
        public void MergeExactRepeats()
        {
            List<SubtitleItem> subtitleItems = new List<SubtitleItem>(SubtitleItems);
            subtitleItems.Sort();
            int i;
            SubtitleItem TempItemA; SubtitleItem TempItemB;
            List<SubtitleItem> ItemsToDelete = new List<SubtitleItem>();
            for (i = 0; i < subtitleItems.Count - 1; i++)
            {
                TempItemA = subtitleItems[i];
                TempItemB = subtitleItems[i + 1];
                if (TempItemA.TimeCodeEnd == TempItemB.TimeCodeStart)
                {
                    // An item already queued for deletion is not extended, so identical items at
                    // 1–2, 2–3 and 3–4 become 1–3 and 3–4 in one call.
                    if ((TempItemA.Text == TempItemB.Text) && (!ItemsToDelete.Contains(TempItemA)))
                    {
                        if (TempItemA.Text != string.Empty)
                        {
                            if (TempItemA.Text != "- Untranslated subtitle -")
                            {
                                TempItemA.TimeCodeEnd = TempItemB.TimeCodeEnd;
                                ItemsToDelete.Add(TempItemB);
                            }
                        }                        
                    }
                }                
            }
            foreach (SubtitleItem temp in ItemsToDelete)
            {
                DeleteItem(temp);
            }
            CalculateItemsOrder();
        }

        /// <summary>
        /// For each back-to-back pair in sorted order, moves the second item's start later by the
        /// delay if it stays before its own end. Example with 40 ms: B at 5.000–7.000 after A
        /// ending at 5.000 now starts at 5.040; a B ending at 5.030 is left alone.
        /// </summary>
        public void FixExactOverlaps(int DelayInMilliseconds)
        {
            List<SubtitleItem> subtitleItems = new List<SubtitleItem>(SubtitleItems);
            subtitleItems.Sort();
            int i;
            SubtitleItem TempItemA; SubtitleItem TempItemB;            
            for (i = 0; i < subtitleItems.Count - 1; i++)
            {
                TempItemA = subtitleItems[i];
                TempItemB = subtitleItems[i + 1];
                if (TempItemA.TimeCodeEnd == TempItemB.TimeCodeStart)
                {
                    TimeSpan newTimeStart = TempItemB.TimeCodeStart + TimeSpan.FromMilliseconds(DelayInMilliseconds);
                    if (newTimeStart < TempItemB.TimeCodeEnd) TempItemB.TimeCodeStart = newTimeStart;
                }
            }
            CalculateItemsOrder();
        }

        public SubtitleStatus Status
        {
            get 
            {
                // Checks run in priority order: a modified file with parse errors reports
                // Modified, and timing problems only show when nothing above applies.
                if (UnloadableFile) return SubtitleStatus.SrtUnloadable;
                if (IsModified) return SubtitleStatus.Modified;
                if (SrtParsingErrorCount > 0) return SubtitleStatus.SrtFormatErrors;
                if (OverlappingItemsCount > 0 || OutOfOrderItemsCount > 0 || InvalidTimingItemsCount > 0) return SubtitleStatus.TimingProblems;
                return SubtitleStatus.OK;
            }
        }

        /// <summary>
        /// One row per distinct start or end time across all given subtitles; columns are row
        /// number and time, then for each subtitle one more number-and-text pair than its largest
        /// overlap cluster, so overlapping items sit side by side. Each item fills a cell pair in
        /// its start row with a rowspan reaching its end time's row.
        /// </summary>
        public static void ExportToHtmlFile(List<Subtitle> subtitleList, string pathName)
        {
            List<TimeSpan> uniqueTimes = new List<TimeSpan>();
            foreach (Subtitle x in subtitleList)
            {
                foreach (SubtitleItem y in x.SubtitleItems)
                {
                    if (!uniqueTimes.Contains(y.TimeCodeStart)) uniqueTimes.Add(y.TimeCodeStart);
                    if (!uniqueTimes.Contains(y.TimeCodeEnd)) uniqueTimes.Add(y.TimeCodeEnd);
                }
            }
            uniqueTimes.Sort();

            int[] MaxOverlapsNumArray = new int[subtitleList.Count];
            for (int i = 0; i <= subtitleList.Count - 1; i++)
            {
                MaxOverlapsNumArray[i] = subtitleList[i].CalculateMaxOverlappingCount();
            }

            // Example: two subtitles with cluster sizes 0 and 2 give 2 + 2 + 6 = 10 columns.
            int colCount = 0;
            colCount += 1 + 1;
            foreach (int MaxOverlapsNum in MaxOverlapsNumArray)
            {
                colCount += 2;
                colCount += MaxOverlapsNum * 2;
            }

            string[,] MatrixValues = new string[uniqueTimes.Count, colCount];
            // 0 marks a free cell, a positive value the rowspan of a cell that starts there, and
            // -1 a cell covered by a rowspan from above.
            int[,] CellSpans = new int[uniqueTimes.Count, colCount];

            for (int i = 0; i <= uniqueTimes.Count - 1; i++)
            {
                MatrixValues[i, 0] = Convert.ToString(i + 1);
                MatrixValues[i, 1] = SubtitleItem.TimeCodeToSrtString(uniqueTimes[i]);
                int colIndex = 2;
                for (int j = 0; j <= subtitleList.Count - 1; j++)
                {
                    for (int k = 0; k <= subtitleList[j].SubtitleItems.Count - 1; k++)
                    {
                        if (subtitleList[j].SubtitleItems[k].TimeCodeStart == uniqueTimes[i])
                        {
                            // The slot search starts at the rightmost pair and steps left while
                            // the pair to its left is free, landing on the leftmost pair of the
                            // free run at the right end. With two pairs and the first covered from
                            // above, the item goes in the second pair.
                            int colIndexTemp = colIndex + (MaxOverlapsNumArray[j] * 2);
                            while (CellSpans[i, colIndexTemp - 2] == 0 && colIndexTemp > colIndex) colIndexTemp -= 2;

                            MatrixValues[i, colIndexTemp] = subtitleList[j].SubtitleItems[k].PositionMarkedInFile.ToString();
                            MatrixValues[i, colIndexTemp + 1] = subtitleList[j].SubtitleItems[k].Text;
                            // The span is the number of rows from the start row to the row of the
                            // entry's end time. The end time is always in uniqueTimes, so the
                            // search stops there; an end before the start spans one row.
                            int Duration = 0;
                            while (subtitleList[j].SubtitleItems[k].TimeCodeEnd > uniqueTimes[i + Duration]) Duration++;
                            // Example: times 1 s, 2 s and 3 s and an item from 1 s to 3 s give
                            // Duration 2, a rowspan of 3 on both cells, and the next two rows of
                            // both columns marked -1.
                            CellSpans[i, colIndexTemp] = Duration + 1;
                            CellSpans[i, colIndexTemp + 1] = Duration + 1;
                            for (int l = i + 1; l <= i + Duration; l++)
                            {
                                CellSpans[l, colIndexTemp] = -1; // "-1" reserved for "occupied by rowspan above"
                                CellSpans[l, colIndexTemp + 1] = -1;
                            }
                        }
                    }

                    // Moves to the first column of the next subtitle's block.
                    colIndex += MaxOverlapsNumArray[j] * 2 + 2;
                }
            }

            StringBuilder theHtmlDoc = new StringBuilder(); 
            string tempString = "";
            theHtmlDoc.Append("<html>" + Environment.NewLine);
            theHtmlDoc.Append("<head>" + Environment.NewLine);
            theHtmlDoc.Append("<style>" + Environment.NewLine);
            theHtmlDoc.Append("body {}" + Environment.NewLine);
            theHtmlDoc.Append("table { border-style: solid; border-width: 2px; }" + Environment.NewLine);
            theHtmlDoc.Append("tr { background-color: #DDDDDD; }" + Environment.NewLine);
            theHtmlDoc.Append("td { font-family: verdana; font-size: 12px; }" + Environment.NewLine);
            theHtmlDoc.Append("</style>" + Environment.NewLine);
            theHtmlDoc.Append("</head>" + Environment.NewLine);
            theHtmlDoc.Append("<body>" + Environment.NewLine);
            theHtmlDoc.Append("<table>" + Environment.NewLine);
            for (int i = 0; i <= uniqueTimes.Count - 1; i++)
            {
                theHtmlDoc.Append("<tr>" + Environment.NewLine);
                for (int j = 0; j <= colCount - 1; j++)
                {
                    // Covered cells emit no <td>, as the rowspan above already fills them.
                    if (CellSpans[i, j] != -1)
                    {
                        tempString = MatrixValues[i, j];
                        if (tempString != null)
                        {
                            // Angle brackets are escaped so formatting codes in the text show
                            // literally, and newlines become <br> line breaks.
                            tempString = tempString.Replace("<", "&lt;");
                            tempString = tempString.Replace(">", "&gt;");
                            tempString = tempString.Replace("\n", "<br>");
                        }
                        else
                        {
                            // Empty cells get a non-breaking space.
                            tempString = "&nbsp;";
                        }

                        theHtmlDoc.Append("<td");
                        // Cells with span 0 get no rowspan attribute and take one row.
                        if (CellSpans[i, j] >= 1)
                        {
                            theHtmlDoc.Append(" rowspan=\"" + CellSpans[i, j] + "\"");
                        }
                        theHtmlDoc.Append(">" + tempString + "</td>" + Environment.NewLine);
                    }
                }
                theHtmlDoc.Append("</tr>" + Environment.NewLine);
            }
            theHtmlDoc.Append("</table>" + Environment.NewLine);
            theHtmlDoc.Append("</body>" + Environment.NewLine);
            theHtmlDoc.Append("</html>" + Environment.NewLine);

            System.IO.File.WriteAllText(pathName, theHtmlDoc.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Counts the items reachable from the given one through chains of FindOverlaps results,
        /// excluding the item itself, by a breadth-first walk. Example: A 0–2, B 1–3, C 3–5, D
        /// 10–11: from A the walk finds B, then C through B, returns 2, and never reaches D.
        /// </summary>
        public int FindMaxOverlaps(SubtitleItem theSubtitleItem)
        {
            List<SubtitleItem> BackLog = new List<SubtitleItem>();
            List<SubtitleItem> Completed = new List<SubtitleItem>();
            List<SubtitleItem> Overlaps = new List<SubtitleItem>();

            BackLog.Add(theSubtitleItem);

            while (BackLog.Count > 0)
            {
                List<SubtitleItem> NewOverlaps = FindOverlaps(BackLog[0]);
                foreach (SubtitleItem temp in Overlaps)
                {
                    // Dropping items already collected keeps any item from being queued twice,
                    // since everything queued is already in Overlaps.
                    if (NewOverlaps.Contains(temp)) NewOverlaps.Remove(temp);
                }

                Overlaps.AddRange(NewOverlaps);
                Completed.Add(BackLog[0]);
                foreach (SubtitleItem temp in Completed)
                {
                    // The processed item overlaps itself, so it is removed here before the rest
                    // are queued; it stays in Overlaps until the removal after the loop.
                    NewOverlaps.Remove(temp);
                }
                BackLog.AddRange(NewOverlaps);
                BackLog.Remove(BackLog[0]);
            }
            if (Overlaps.Contains(theSubtitleItem))
                Overlaps.Remove(theSubtitleItem);

            return Overlaps.Count;
        }

        /// <summary>
        /// Same span test as FindTimingOverlaps, but the given item is included, because its own
        /// start lies within its span.
        /// </summary>
        public List<SubtitleItem> FindOverlaps(SubtitleItem theSubItem)
        {
            List<SubtitleItem> overlaps = new List<SubtitleItem>();
            Boolean add;
            foreach (SubtitleItem si in SubtitleItems)
            {
                add = false;
                if ((si.TimeCodeStart >= theSubItem.TimeCodeStart) && (si.TimeCodeStart <= theSubItem.TimeCodeEnd))
                {
                    add = true;
                }
                if ((si.TimeCodeEnd >= theSubItem.TimeCodeStart) && (si.TimeCodeEnd <= theSubItem.TimeCodeEnd))
                {
                    add = true;
                }
                if (add)
                {
                    overlaps.Add(si);
                }
            }

            return overlaps;
        }

        /// <summary>
        /// Largest FindMaxOverlaps result over all items, 0 for an empty list; runs a full walk for
        /// each item.
        /// </summary>
        public int CalculateMaxOverlappingCount()
        {
            int maxOverlappingCount = 0;
            int overlapCount;
            foreach (SubtitleItem si in SubtitleItems)
            {
                overlapCount = FindMaxOverlaps(si);
                if (overlapCount > maxOverlappingCount) maxOverlappingCount = overlapCount;
            }

            return maxOverlappingCount;
        }

        /// <summary>
        /// Both positions are 0 and no statistics are recalculated; call CalculateItemsOrder
        /// afterwards to refresh the counts and Status.
        /// </summary>
        public void AddNewItem(TimeSpan timeCodeStart, TimeSpan timeCodeEnd, string text)
        {
            SubtitleItem si = new SubtitleItem(this, timeCodeStart, timeCodeEnd, text, 0, 0);
            SubtitleItems.Add(si);
            AddedSubtitleItems.Add(si);
        }

        /// <summary>
        /// Records the deletion even for an item that was only added since load, so IsModified
        /// stays true. Like AddNewItem it does not recalculate statistics.
        /// </summary>
        public void DeleteItem(SubtitleItem item)
        {            
            DeletedSubtitleItems.Add(item);
            SubtitleItems.Remove(item);
            AddedSubtitleItems.Remove(item);
            ModifiedSubtitleItems.Remove(item);
        }

        public override string ToString()
        {
            return FileFullName;
        }        

        public int CompareTo(Subtitle other)
        {
            // Culture-sensitive comparison of full paths; other must not be null.
            return this._FileFullName.CompareTo(other._FileFullName);
        }

        // INotifyPropertyChanged Members 
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Raises a fixed list of names; properties not listed, such as ItemCount, WarningCount and
        /// OverlappingItemsCount, get no notification from here.
        /// </summary>
        public void NotifyPropertyChanged_All()
        {
            NotifyPropertyChanged("Status");
            NotifyPropertyChanged("IsModified");
            NotifyPropertyChanged("IsSrtFileModifiedAfterLoad");
            NotifyPropertyChanged("FileShortName");
            NotifyPropertyChanged("SubtitleItems");
            NotifyPropertyChanged("ModifiedSubtitleItemsCount");
            NotifyPropertyChanged("AddedSubtitleItemsCount");
            NotifyPropertyChanged("DeletedSubtitleItemsCount");
            NotifyPropertyChanged("LinesCount");
            NotifyPropertyChanged("SrtParsingErrorCount");
            NotifyPropertyChanged("InvalidTimingItemsCount");
            NotifyPropertyChanged("TotalFormattingProblemCount");
            NotifyPropertyChanged("FileEncoding");
            NotifyPropertyChanged("RequestedOpenFileEncoding");
            NotifyPropertyChanged("FileEncodingAsString");
            NotifyPropertyChanged("FileNewlineType");
        }
    }
}
