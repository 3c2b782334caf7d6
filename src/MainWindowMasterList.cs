/*
 * Keeps the in-memory model behind the main window: every loaded subtitle keyed by its full path,
 * a directory tree built from those paths, the language and year lists derived from the files, the
 * regex query categories, and the user's current query. Loading goes through LoadSubtitleIntoTree,
 * which files each subtitle under a directory node created on demand by walking up parent paths,
 * then rebuilds the language and year lists from the whole set. A query is built with SetQuery and
 * AddToQuery, then PerformQuery turns each selected criterion into a list of whole files and
 * intersects them all into SubtitleQueryResultsList. FilterSubtitleItemList applies only the
 * item-level criteria to the items of one file. The text filters read the Active snapshot taken by
 * SetActiveFilter, not the live values bound to the UI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;
using System.Reflection;
using Microsoft.VisualBasic.ApplicationServices;

namespace SubHubWpf
{
    /// <summary>
    /// Raises PropertyChanged for a fixed set of names whenever a filter property or UiIsFree is
    /// set; the collection and list properties raise nothing when reassigned, so replacing one of
    /// them is not seen by bindings.
    /// </summary>
    public class MainWindowMasterList : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Holds only the top-level nodes, those whose IsRoot is true when created; every deeper
        /// node hangs off its parent's child list instead of being stored here.
        /// </summary>
        private ObservableCollection<DirTreeNode> _DirTreeRoot;
        /// <summary>
        /// Every directory node, keyed by the path string it was first requested with. The default
        /// string comparer of SortedDictionary is case-sensitive, so two spellings of the same
        /// folder become two separate nodes.
        /// </summary>
        private SortedDictionary<string, DirTreeNode> _DirTreeNodeLookup;
        /// <summary>
        /// The master set of loaded subtitles keyed by FileFullName. Every query list is built from
        /// its values, so query results come out in key order.
        /// </summary>
        private SortedDictionary<string, Subtitle> _SubtitleFileLookup;

        private ObservableCollection<Subtitle> _FileMatches;
        private ObservableCollection<SubtitleItem> _ItemMatches;

        /// <summary>
        /// Both derived lists are emptied and rebuilt from scratch by FillUniqueLists, each with an
        /// Unknown entry first.
        /// </summary>
        private ObservableCollection<FilmLanguageNode> _FilmLanguageList;
        private ObservableCollection<FilmYearNode> _FilmYearList;

        /// <summary>
        /// Category nodes, each owning a RegexQueryList; categories are created on first use and
        /// removed by PruneEmptyRegexQueryCategoryNodes once they hold no query.
        /// </summary>
        private ObservableCollection<RegexQueryTreeNode> _RegexQueryCategoryList;

        /// <summary>
        /// Output of PerformQuery; cleared at the start of every query and also by
        /// RemoveDirTreeNodeAndChildren.
        /// </summary>
        private List<Subtitle> _SubtitleQueryResultsList;
        /// <summary>
        /// The current query, one list per kind of criterion. Entries in the directory list combine
        /// as a union; each entry of every other list, and each kind against the others, is
        /// intersected in PerformQuery.
        /// </summary>
        private List<DirTreeNodeQuery> _SelectedDirTreeNodeQueries;
        private List<PresetFileQueryType> _SelectedPresetFileQueries;
        private List<PresetItemQueryType> _SelectedPresetItemQueries;
        private List<RegexQuery> _SelectedRegexQueries;
        private List<FilmLanguageNode> _SelectedFilmLanguageQueries;
        private List<FilmYearNode> _SelectedFilmYearQueries;

        private ObservableCollection<LanguageMap> _LanguageMappingList;

        /// <summary>
        /// The plain filter fields track what the user typed; queries read only the Active copies,
        /// which change only when SetActiveFilter runs.
        /// </summary>
        private string _FilterFileName;
        private string _ActiveFilterFileName;
        private string _FilterItemText;
        private string _ActiveFilterItemText;
        private bool _FilterRegexEnabled;
        private bool _ActiveFilterRegexEnabled;

        private bool _UiIsFree;

        /// <summary>
        /// Used here only for the version in ApplicationTitle; it is assigned on the last line of
        /// the constructor.
        /// </summary>
        private ApplicationBase _Assembly;
        #endregion

        #region Properties

        public ObservableCollection<DirTreeNode> DirTreeRoot { get { return _DirTreeRoot; } set { _DirTreeRoot = value; } }
        public SortedDictionary<string, DirTreeNode> DirTreeNodeLookup { get { return _DirTreeNodeLookup; } set { _DirTreeNodeLookup = value; } }
        public SortedDictionary<string, Subtitle> SubtitleFileLookup { get { return _SubtitleFileLookup; } set { _SubtitleFileLookup = value; } }
        
        public ObservableCollection<Subtitle> FileMatches { get { return _FileMatches; } set { _FileMatches = value; } }
        public ObservableCollection<SubtitleItem> ItemMatches { get { return _ItemMatches; } set { _ItemMatches = value; } }
        public ObservableCollection<FilmLanguageNode> FilmLanguageList { get { return _FilmLanguageList; } set { _FilmLanguageList = value; } }
        public ObservableCollection<FilmYearNode> FilmYearList { get { return _FilmYearList; } set { _FilmYearList = value; } }
        public List<Subtitle> SubtitleQueryResultsList { get { return _SubtitleQueryResultsList; } set { _SubtitleQueryResultsList = value; } }
        public List<DirTreeNodeQuery> SelectedDirTreeNodeQueries { get { return _SelectedDirTreeNodeQueries; } set { _SelectedDirTreeNodeQueries = value; } }
        public List<PresetFileQueryType> SelectedPresetFileQueries { get { return _SelectedPresetFileQueries; } set { _SelectedPresetFileQueries = value; } }
        public List<PresetItemQueryType> SelectedPresetItemQueries { get { return _SelectedPresetItemQueries; } set { _SelectedPresetItemQueries = value; } }
        public List<RegexQuery> SelectedRegexQueries { get { return _SelectedRegexQueries; } set { _SelectedRegexQueries = value; } }
        public List<FilmLanguageNode> SelectedFilmLanguageQueries { get { return _SelectedFilmLanguageQueries; } set { _SelectedFilmLanguageQueries = value; } }
        public List<FilmYearNode> SelectedFilmYearQueries { get { return _SelectedFilmYearQueries; } set { _SelectedFilmYearQueries = value; } }
        public ObservableCollection<RegexQueryTreeNode> RegexQueryCategoryList { get { return _RegexQueryCategoryList; } set { _RegexQueryCategoryList = value; } }
        public ObservableCollection<LanguageMap> LanguageMappingList { get { return _LanguageMappingList; } set { _LanguageMappingList = value; } }

        /// <summary>
        /// Setting any of the three filter properties raises all twelve notifications from
        /// NotifyPropertyChanged_All but leaves the Active copy alone, so results from the next
        /// query do not change until SetActiveFilter is called.
        /// </summary>
        public string FilterFileName
        {
            get
            {
                return _FilterFileName;
            }
            set
            {
                _FilterFileName = value;
                NotifyPropertyChanged_All();
            }
        }
        /// <summary>
        /// Read by PerformQuery_Filter. The constructor seeds it with an empty string through
        /// SetActiveFilter; string.IndexOf throws ArgumentNullException on a null argument, so a
        /// null stored here would make the plain-text file-name filter fail.
        /// </summary>
        public string ActiveFilterFileName { get { return _ActiveFilterFileName; } set { _ActiveFilterFileName = value; } }
        public string FilterItemText
        {
            get
            {
                return _FilterItemText;
            }
            set
            {
                _FilterItemText = value;
                NotifyPropertyChanged_All();
            }
        }
        public string ActiveFilterItemText { get { return _ActiveFilterItemText; } set { _ActiveFilterItemText = value; } }
        /// <summary>
        /// Chooses between a case-insensitive substring test and a case-sensitive Regex.IsMatch in
        /// both text filters, once copied into the Active field.
        /// </summary>
        public bool FilterRegexEnabled
        {
            get { return _FilterRegexEnabled; }
            set
            {
                _FilterRegexEnabled = value;
                NotifyPropertyChanged_All();
            }
        }
        public bool ActiveFilterRegexEnabled { get { return _ActiveFilterRegexEnabled; } set { _ActiveFilterRegexEnabled = value; } }

        /// <summary>
        /// Indicates whether the user interface objects can be transversed without error.
        /// If false, one or more objects may be culled via search, filter, seelction and so on.
        /// Stops some unhandled (mostly) exceptions in the ui.
        /// </summary>
        public bool UiIsFree { get { return _UiIsFree; } set { _UiIsFree = value; this.NotifyPropertyChanged_All(); } }

        /// <summary>
        /// Exposes the ApplicationBase instance for binding; there is no setter, so the instance
        /// made in the constructor is the one used for the lifetime of the object.
        /// </summary>
        public ApplicationBase Assembly { get { return _Assembly; } }
        /// <summary>
        /// Builds the title text on every read from the assembly version; it dereferences
        /// _Assembly, so it can only be read once the constructor has finished.
        /// </summary>
        public string ApplicationTitle { get { return "SubHub " + _Assembly.Info.Version.ToString(); } }

        #endregion

        #region Constructors
        /// <summary>
        /// The filter properties are set before SetActiveFilter, so the Active copies start as
        /// empty strings and false rather than null. Those setters raise PropertyChanged during
        /// construction, but no handler can be attached yet, so nothing reads ApplicationTitle
        /// before _Assembly is assigned at the end.
        /// </summary>
        public MainWindowMasterList()
        {
            DirTreeRoot = new ObservableCollection<DirTreeNode>();
            DirTreeNodeLookup = new SortedDictionary<string, DirTreeNode>();
            SubtitleFileLookup = new SortedDictionary<string, Subtitle>();

            FileMatches = new ObservableCollection<Subtitle>();
            ItemMatches = new ObservableCollection<SubtitleItem>();
            FilmLanguageList = new ObservableCollection<FilmLanguageNode>();
            FilmYearList = new ObservableCollection<FilmYearNode>();

            RegexQueryCategoryList = new ObservableCollection<RegexQueryTreeNode>();
            LanguageMappingList = new ObservableCollection<LanguageMap>();

            SelectedDirTreeNodeQueries = new List<DirTreeNodeQuery>();
            SelectedPresetFileQueries = new List<PresetFileQueryType>();
            SelectedPresetItemQueries = new List<PresetItemQueryType>();
            SelectedRegexQueries = new List<RegexQuery>();
            SelectedFilmLanguageQueries = new List<FilmLanguageNode>();
            SelectedFilmYearQueries = new List<FilmYearNode>();

            FilterFileName = "";
            FilterItemText = "";
            FilterRegexEnabled = false;
            SetActiveFilter();

            SubtitleQueryResultsList = new List<Subtitle>();

            UiIsFree = true;

            _Assembly = new ApplicationBase();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sees the active filter the same as the filters selected by the user
        /// </summary>
        public void SetActiveFilter()
        {
            // Copies the three user-facing values into the fields that PerformQuery_Filter and
            // ItemQuery_FilterQuery read, so editing the filter box alone never changes what a
            // query selects.
            ActiveFilterFileName = FilterFileName;
            ActiveFilterItemText = FilterItemText;
            ActiveFilterRegexEnabled = FilterRegexEnabled;
        }

        /// <summary>
        /// Counts how many subtitles were modified
        /// </summary>
        /// <returns></returns>
        public int CountModifiedSubtitles()
        {
            // Walks every loaded subtitle and counts those whose IsModified is set; with 10 loaded
            // files of which 3 are modified it returns 3. A file already removed from
            // SubtitleFileLookup is not counted even if its Subtitle object is still modified.
            int modifiedSubtitleCount = 0;
            foreach (Subtitle theSubtitle in SubtitleFileLookup.Values)
            {
                if (theSubtitle.IsModified)
                {
                    modifiedSubtitleCount++;
                }
            }
            return modifiedSubtitleCount;
        }

        /// <summary>
        /// Calls to method with same arguments to prevent null error.
        /// </summary>
        /// <param name="pathToFile"></param>
        /// <returns></returns>
        public Subtitle UserLoadSubtitle(string pathToFile)
        {
            // Forwards to the two-argument overload with null for the encoding argument.
            return UserLoadSubtitle(pathToFile, null);
        }
        /// <summary>
        /// Loads a new subtitles and inserts into the tree
        /// </summary>
        /// <param name="pathToFile"></param>
        /// <returns></returns>
        public Subtitle UserLoadSubtitle(string pathToFile, Encoding requestedEncoding)
        {
            // Load runs before insertion, so an exception from it leaves the tree and lookups
            // untouched. If a subtitle with the same FileFullName is already loaded,
            // LoadSubtitleIntoTree keeps the existing one, and the object returned here is then
            // not the one stored in the tree.
            Subtitle newSub = new Subtitle(this, pathToFile, requestedEncoding);
            newSub.Load();
            LoadSubtitleIntoTree(newSub);
            return newSub; // retval is optional
        }

        /// <summary>
        /// This is the most complicated method here.  There is a single public method that is overloaded either
        /// with a boolean flag to update the unique lists or not.  When using lists, the boolean flag is used to make
        /// all the List insertions before updating the unique lists.  It's more efficient than updating everytime.
        /// Note: The unique lists have to remain up-to-date while the user is browsing.  Their lists are bound to UI controls.
        /// </summary>
        /// <param name="theNewSubtitle"></param>
        public void LoadSubtitleIntoTree(Subtitle theNewSubtitle)
        {
            // A single-file insert always rebuilds the language and year lists, so each added file
            // shows up in them at once.
            LoadSubtitleIntoTree(theNewSubtitle, true);
        }
        private void LoadSubtitleIntoTree(Subtitle theNewSubtitle, bool fillUniqueLists)
        {
            // A path already present is skipped entirely: the first Subtitle stored under that
            // FileFullName stays, and no directory node is created or touched for the duplicate.
            // The derived lists are still rebuilt when the flag is set.
            if (!SubtitleFileLookup.ContainsKey(theNewSubtitle.FileFullName))
            {
                SubtitleFileLookup.Add(theNewSubtitle.FileFullName, theNewSubtitle);
                // Creates any missing directory nodes up to a root, so the file always has a
                // parent node to sit in.
                DirTreeNode containerDirNode = GetTreeNodeForDirPath(theNewSubtitle.ParentDirectoryName);
                // The Contains check keeps a directory node from listing the same Subtitle object
                // twice.
                if (!containerDirNode.ChildSubtitleFiles.Contains(theNewSubtitle))
                {
                    containerDirNode.ChildSubtitleFiles_Add(theNewSubtitle);
                }
            }

            // Its more efficient to call this once for a batch insertion
            if (fillUniqueLists)
            {
                FillUniqueLists();
            }
        }

        /// <summary>
        /// Takes a list of files to load into the tree.
        /// </summary>
        /// <param name="subtitleList"></param>
        public void LoadSubtitleListIntoTree(List<Subtitle> subtitleList)
        {
            // Each file is inserted without rebuilding the derived lists, then FillUniqueLists
            // runs once; for 500 files that is one scan of the lookup instead of 500.
            foreach (Subtitle theSubtitle in subtitleList)
            {
                LoadSubtitleIntoTree(theSubtitle, false);
            }
            FillUniqueLists();
        }

        /// <summary>
        /// Takes a list of directory paths and loads them all into the tree.
        /// Empty directories with no child files or folders are typically
        /// stopped at loading time and all its subdirectories so this method
        /// may be used to bring them in and have them show up in the tree.
        /// </summary>
        /// <param name="directoryList"></param>
        public void LoadDirectoryListIntoTree(List<string> directoryList)
        {
            // Creates nodes, plus any missing ancestors, for directories that hold no subtitles;
            // the language and year lists are left alone because no subtitle is added.
            foreach (string theDirectory in directoryList)
            {
                GetTreeNodeForDirPath(theDirectory);
            }
        }

        /// <summary>
        /// FYI: The "fill" requires that this collection be cleared which means that the UI must not be bound to this object.
        /// </summary>
        public void FillUniqueLists()
        {
            // Both lists are emptied and refilled on every call, so the node objects are new each
            // time. Nodes held in the selected query lists from an earlier fill still work,
            // because the query compares the FilmLanguage and FilmYear values, not node identity.
            FilmLanguageList.Clear();
            FilmYearList.Clear();

            List<string> uniqueFilmLanguages = new List<string>();
            List<int> uniqueFilmYears = new List<int>();
            foreach (Subtitle sub in SubtitleFileLookup.Values)
            {
                // Empty languages and years of zero or less are left out here and stand behind the
                // Unknown entries added below. FilmLanguage must not be null, since its Length is
                // read directly.
                if (sub.FilmLanguage.Length > 0 && !uniqueFilmLanguages.Contains(sub.FilmLanguage))
                {
                    uniqueFilmLanguages.Add(sub.FilmLanguage);
                }
                if (sub.FilmYear > 0 && !uniqueFilmYears.Contains(sub.FilmYear))
                {
                    uniqueFilmYears.Add(sub.FilmYear);
                }
            }

            // The strings are sorted with the default culture-aware comparison and the years
            // numerically. For files with years 2004, 1999 and 2010 the year list reads Unknown,
            // 1999, 2004, 2010.
            uniqueFilmLanguages.Sort();
            uniqueFilmYears.Sort();

            // The Unknown entries are always first and are built from an empty language and year
            // 0, so selecting them matches files carrying exactly those values.
            FilmLanguageList.Add(new FilmLanguageNode("Unknown", ""));
            FilmYearList.Add(new FilmYearNode("Unknown", 0));

            foreach (string newLanguage in uniqueFilmLanguages)
            {
                FilmLanguageNode fln = new FilmLanguageNode(newLanguage, newLanguage);
                FilmLanguageList.Add(fln);
            }

            foreach (int newYear in uniqueFilmYears)
            {
                // The decimal text of the year is the label; for 1999 the node is built from
                // "1999" and 1999.
                FilmYearNode fyn = new FilmYearNode(newYear.ToString(), newYear);
                FilmYearList.Add(fyn);
            }
        }
        /// <summary>
        /// Returns the FilmLanguage of each node in display order, so the first entry is the
        /// Unknown node's value and the rest are the sorted languages; before FillUniqueLists has
        /// run the result is empty.
        /// </summary>
        public List<string> GetFilmLanguageList()
        {
            List<string> returnList = new List<string>();
            foreach (FilmLanguageNode fln in FilmLanguageList)
            {
                returnList.Add(fln.FilmLanguage);
            }
            return returnList;
        }

        /// <summary>
        /// Validates before touching the category list, so a rejected call leaves no new empty
        /// category behind. A null replacement is stored as an empty string; this method does not
        /// check the pattern itself, and the same name can be added to a category more than once.
        /// </summary>
        public void AddRegexQueryToList(string category, string name, string regexQueryString, RegexQueryScope scope, bool cultureInvariant, bool ignoreCase, bool multiline, string regexReplacementString, bool builtIn)
        {
            if (String.IsNullOrEmpty(category))
            {
                throw new ArgumentException("Category cannot be blank.");
            }
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Name cannot be blank.");
            }
            if (String.IsNullOrEmpty(regexQueryString))
            {
                throw new ArgumentException("The Regex Query cannot be blank.");
            }
            if (regexReplacementString == null)
            {
                regexReplacementString = String.Empty;
            }

            // Finds the named category or creates and appends it, then adds the new query to its
            // list.
            RegexQueryTreeNode theNodeToAddTo = GetRegexQueryCategoryNode(category);
            RegexQuery theRegexQuery = new RegexQuery(category, name, regexQueryString, scope, cultureInvariant, ignoreCase, multiline, regexReplacementString, builtIn);
            theNodeToAddTo.RegexQueryList.Add(theRegexQuery);
        }

        public RegexQueryTreeNode GetRegexQueryCategoryNode(string category)
        {
            // Linear search by exact, case-sensitive string equality, so "Fix" and "fix" become
            // separate categories. A missing category is created and appended, so the method never
            // returns null, and a lookup alone can add an empty node that
            // PruneEmptyRegexQueryCategoryNodes later removes.
            RegexQueryTreeNode retNode = null;

            if (String.IsNullOrEmpty(category))
            {
                throw new ArgumentException("Category cannot be blank.");
            }

            foreach (RegexQueryTreeNode theCategoryNode in RegexQueryCategoryList)
            {
                if (category == theCategoryNode.Category)
                {
                    retNode = theCategoryNode;
                    break;
                }
            }
            if (null == retNode)
            {
                retNode = new RegexQueryTreeNode(category);
                RegexQueryCategoryList.Add(retNode);
            }
            return retNode;
        }

        public void PruneEmptyRegexQueryCategoryNodes()
        {
            // Collects first and removes afterwards, because removing from an ObservableCollection
            // inside a foreach over that same collection throws InvalidOperationException.
            List<RegexQueryTreeNode> nodesToPrune = new List<RegexQueryTreeNode>();
            foreach (RegexQueryTreeNode theNode in RegexQueryCategoryList)
            {
                if (theNode.RegexQueryList.Count == 0)
                {
                    nodesToPrune.Add(theNode);
                }
            }
            foreach (RegexQueryTreeNode nodeToPrune in nodesToPrune)
            {
                RegexQueryCategoryList.Remove(nodeToPrune);
            }
        }

        public List<string> GetRegexQueryCategoryList()
        {
            // Category names in collection order, which is creation order since category nodes are
            // only ever appended.
            List<string> retList = new List<string>();
            foreach (RegexQueryTreeNode theNode in RegexQueryCategoryList)
            {
                retList.Add(theNode.Category);
            }
            return retList;
        }

        /// <summary>
        /// This is the core method for the user interface.  It loads a directory
        /// the user has selected, or it it already loaded, return the already loaded tree node
        /// with its data messaged for the UI.  This method is recursive since the
        /// target DirTreeNode may not have loaded messaged for the UI details.
        /// </summary>
        /// <param name="directoryToFind"></param>
        /// <returns></returns>
        private DirTreeNode GetTreeNodeForDirPath(string directoryToFind)
        {
            // Returns the existing node or creates one, registering it in the lookup before
            // recursing, so a chain is filled child first. Recursion climbs DirInfo.Parent until
            // it reaches a known path or a node whose IsRoot is true, so a non-root path must have
            // a parent. Example on an empty tree with C:\m\a: it creates C:\m\a, recurses to C:\m,
            // then to C:\, which becomes a root; on the way back C:\m is linked under C:\ and
            // C:\m\a under C:\m.
            DirTreeNode retNode;
            if (DirTreeNodeLookup.Keys.Contains(directoryToFind))
            {
                retNode = DirTreeNodeLookup[directoryToFind];
            }
            else
            {
                retNode = new DirTreeNode(directoryToFind, null);
                DirTreeNodeLookup.Add(directoryToFind, retNode);
                if (retNode.IsRoot)
                {
                    DirTreeRoot.Add(retNode);
                }
                else
                {
                    // The parent is looked up by the DirectoryInfo full path, so the parent's key
                    // is that form of the path, whatever spelling the caller used for the child.
                    DirTreeNode parentTreeNode = GetTreeNodeForDirPath(retNode.DirInfo.Parent.FullName);
                    retNode.ParentTreeNode = parentTreeNode;
                    parentTreeNode.ChildTreeNodes_Add(retNode);
                }
            }
            return retNode;
        }

        /// <summary>
        /// Gets the DirTreeNode associated with a file path but does not try to load it if its not in the tree.
        /// This method is used to preload the tree with empty directories since the data structure skips past empty
        /// directories when it loads since there's no reason to load an (almost) empty directory object.
        /// </summary>
        /// <param name="directoryToFind"></param>
        /// <returns></returns>
        public DirTreeNode GetTreeNodeForDirPathOrNull(string directoryToFind)
        {
            // Pure lookup: unlike GetTreeNodeForDirPath it never creates nodes, so an unknown or
            // differently spelled path returns null.
            if (DirTreeNodeLookup.Keys.Contains(directoryToFind))
            {
                return DirTreeNodeLookup[directoryToFind];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Remove a subtitle file from the tree (lookup row will remain intact).
        /// </summary>
        /// <param name="subtitleToRemove"></param>
        public void RemoveSubtitle(Subtitle subtitleToRemove)
        {
            // Goes through GetTreeNodeForDirPath, so if the parent directory has no node yet one
            // is created before the removal. The file is dropped both from its node's list and
            // from SubtitleFileLookup, so later queries and the next rebuild of the derived lists
            // no longer see it.
            DirTreeNode parentNode = GetTreeNodeForDirPath(subtitleToRemove.ParentDirectoryName);
            parentNode.ChildSubtitleFiles_Remove(subtitleToRemove);
            SubtitleFileLookup.Remove(subtitleToRemove.FileFullName);
        }

        /// <summary>
        /// Remove a directory (also removing all child files and childtrees).  Final method called
        /// when a directory is removed with the GUI.  After the directory removal has succeded on the
        /// FileSystem, this method removes the tree from memory.  Otherwise, this method never gets called
        /// if the tree isn't recreated when the directory no longer exists
        /// </summary>
        /// <param name="theDirTreeNodeToRemove"></param>
        /// <param name="clearRootNodes"></param>
        public void RemoveDirTreeNodeAndChildren(DirTreeNode theDirTreeNodeToRemove, bool clearRootNodes)
        {
            // These queries are not in sync and must be updated after a directory removal
            SubtitleQueryResultsList.Clear();

            // Remove all the subtitle files from the directory
            foreach (Subtitle theSubtitle in theDirTreeNodeToRemove.ChildSubtitleFiles)
            {
                // Only the lookup entries are dropped inside this loop; the node's own list is
                // cleared in one step afterwards, because removing items from the list being
                // enumerated would break the foreach.
                SubtitleFileLookup.Remove(theSubtitle.FileFullName);
            }
            theDirTreeNodeToRemove.ChildSubtitleFiles_Clear();

            // Remove all the tree nodes for subdirs in the directory
            foreach (DirTreeNode childTreeNodes in theDirTreeNodeToRemove.ChildTreeNodes)
            {
                // Children are removed with false so they do not detach themselves from this
                // node's child list while this loop walks it; that list is cleared after the loop
                // instead.
                RemoveDirTreeNodeAndChildren(childTreeNodes, false);
            }
            // After this a later GetTreeNodeForDirPath for the same path builds a fresh node
            // rather than reviving the removed one.
            DirTreeNodeLookup.Remove(theDirTreeNodeToRemove.DirFullPath);
            theDirTreeNodeToRemove.ChildTreeNodes_Clear();

            // If root, also remove from root collection
            if(DirTreeRoot.Contains(theDirTreeNodeToRemove))
            {
                // A removed root also leaves DirTreeRoot, so it disappears from the top level of
                // the tree.
                DirTreeRoot.Remove(theDirTreeNodeToRemove);
            }

            // Remove the container from the parent (if this is a root)
            if(clearRootNodes && (null != theDirTreeNodeToRemove.ParentTreeNode))
            {
                // Only the top call, with the flag set, detaches the node from its parent; the
                // parent stays in the tree and just loses this child. Roots are created here
                // without a ParentTreeNode, so for them only the DirTreeRoot removal above
                // applies.
                theDirTreeNodeToRemove.ParentTreeNode.ChildTreeNodes_Remove(theDirTreeNodeToRemove);
            }

        }

        /// <summary>
        /// This method only renames the file in the master data storage.  The user can sort by file name
        /// causing the order of the lists to change before display to the user.  The method call that accesses
        /// the file system to modify the file is called on the display file list itself.
        /// </summary>
        /// <param name="subtitleToRename"></param>
        /// <param name="newName"></param>
        public void RenameSubtitle(Subtitle subtitleToRename, string newName)
        {
            // Must already exist
            if (!SubtitleFileLookup.ContainsKey(subtitleToRename.FileFullName))
            {
                throw new Exception("Subtitle " + subtitleToRename + " cannot be renamed because it is not in the database.");
            }
            // The user may try to "rename" a file to its own name (ie. a bug) so check this
            // first and return if so
            if (subtitleToRename.FileFullName == newName)
            {
                return;
            }
            // Only loaded files are checked here; an unloaded file on disk with the new name is
            // met by File.Move instead, which throws and is wrapped below.
            if (SubtitleFileLookup.ContainsKey(newName))
            {
                throw new Exception("Subtitle " + subtitleToRename + " cannot be renamed to " + newName + " because a file with the same name already exists.");
            }
            try
            {
                // The file is moved before any in-memory change, so a failed move leaves the
                // lookup, the tree and the Subtitle untouched. newName is a full path, so a name
                // in another directory also moves the file there.
                File.Move(subtitleToRename.FileFullName, newName);
            }
            catch (Exception e)
            {
                throw new Exception("The file " + subtitleToRename.FileFullName + " could not be moved to " + newName + ".", e);
            }

            // RemoveSubtitle must run while FileFullName still holds the old path, because it
            // removes the lookup entry by that key and finds the node through the old parent
            // directory.
            RemoveSubtitle(subtitleToRename);
            subtitleToRename.FileFullName = newName;
            // The name-derived data is re-read after the new path is set, so what
            // LoadSubtitleIntoTree reads for the key and the parent directory reflects the new
            // name.
            subtitleToRename.ReadFileNameData();
            // Re-inserting creates a new directory node when the new path lies in a directory not
            // yet in the tree, and rebuilds the language and year lists.
            LoadSubtitleIntoTree(subtitleToRename);
        }

        /// <summary>
        /// Clears the current query
        /// </summary>
        public void ClearQuery()
        {
            // Empties all six selection lists; the filter text, the Active snapshot and
            // SubtitleQueryResultsList stay as they are until the next SetActiveFilter or
            // PerformQuery.
            SelectedDirTreeNodeQueries.Clear();
            SelectedPresetFileQueries.Clear();
            SelectedPresetItemQueries.Clear();
            SelectedRegexQueries.Clear();
            SelectedFilmLanguageQueries.Clear();
            SelectedFilmYearQueries.Clear();
        }

        /// <summary>
        /// Replaces the current query with a new one.
        /// </summary>
        /// <param name="dirTreeNode"></param>
        /// <param name="recursive"></param>
        public void SetQuery(DirTreeNode dirTreeNode, bool recursive)
        {
            // Every SetQuery overload clears every kind, not only the kind being set, so setting a
            // regex query also drops the selected directories, languages and years.
            ClearQuery();
            AddToQuery(dirTreeNode, recursive);
        }
        /// <summary>
        /// Replaces the current query with a new one.
        /// </summary>
        /// <param name="presetFileQueryType"></param>
        public void SetQuery(PresetFileQueryType presetFileQueryType)
        {
            ClearQuery();
            AddToQuery(presetFileQueryType);
        }
        /// <summary>
        /// Replaces the current query with a new one.
        /// </summary>
        /// <param name="presetItemQueryType"></param>
        public void SetQuery(PresetItemQueryType presetItemQueryType)
        {
            ClearQuery();
            AddToQuery(presetItemQueryType);
        }
        /// <summary>
        /// Replaces the current query with a new one.
        /// </summary>
        /// <param name="regexQuery"></param>
        public void SetQuery(RegexQuery regexQuery)
        {
            ClearQuery();
            AddToQuery(regexQuery);
        }
        /// <summary>
        /// Replaces the current query with a new one.
        /// </summary>
        /// <param name="filmLanguageNodeQuery"></param>
        public void SetQuery(FilmLanguageNode filmLanguageNodeQuery)
        {
            ClearQuery();
            AddToQuery(filmLanguageNodeQuery);
        }
        /// <summary>
        /// Replaces the current query with a new one.
        /// </summary>
        /// <param name="filmYearNodeQuery"></param>
        public void SetQuery(FilmYearNode filmYearNodeQuery)
        {
            ClearQuery();
            AddToQuery(filmYearNodeQuery);
        }

        /// <summary>
        /// Add to query methods that work the same as Set Query methods, but do not clear the current query.
        /// </summary>
        /// <param name="dirTreeNode"></param>
        /// <param name="recursive"></param>
        public void AddToQuery(DirTreeNode dirTreeNode, bool recursive)
        {
            // Adding the same directory twice, or a folder recursively plus its subfolder, lists
            // some files twice in the directory result; the intersection in
            // PerformQuery_CompileResults leaves each file once.
            DirTreeNodeQuery newDirTreeNodeQuery = new DirTreeNodeQuery(dirTreeNode, recursive);
            SelectedDirTreeNodeQueries.Add(newDirTreeNodeQuery);
        }
        /// <summary>
        /// Add to query methods that work the same as Set Query methods, but do not clear the current query.
        /// </summary>
        /// <param name="presetFileQueryType"></param>
        public void AddToQuery(PresetFileQueryType presetFileQueryType)
        {
            // No duplicate check; a repeated preset changes nothing, because the query stages only
            // test whether the list contains it.
            SelectedPresetFileQueries.Add(presetFileQueryType);
        }
        /// <summary>
        /// Add to query methods that work the same as Set Query methods, but do not clear the current query.
        /// </summary>
        /// <param name="presetItemQueryType"></param>
        public void AddToQuery(PresetItemQueryType presetItemQueryType)
        {
            SelectedPresetItemQueries.Add(presetItemQueryType);
        }
        /// <summary>
        /// Add to query methods that work the same as Set Query methods, but do not clear the current query.
        /// </summary>
        /// <param name="regexQuery"></param>
        public void AddToQuery(RegexQuery regexQuery)
        {
            // Several regex queries combine per item: a file only counts when one item matches all
            // of them, see ItemQuery_RegexQuery.
            SelectedRegexQueries.Add(regexQuery);
        }

        /// <summary>
        /// Add to query methods that work the same as Set Query methods, but do not clear the current query.
        /// </summary>
        /// <param name="filmLanguageNodeQuery"></param>
        public void AddToQuery(FilmLanguageNode filmLanguageNodeQuery)
        {
            // Each language added becomes its own result list and the lists are intersected; a
            // file has a single FilmLanguage, so two different languages leave no file.
            SelectedFilmLanguageQueries.Add(filmLanguageNodeQuery);
        }
        /// <summary>
        /// Add to query methods that work the same as Set Query methods, but do not clear the current query.
        /// </summary>
        /// <param name="filmYearNodeQuery"></param>
        public void AddToQuery(FilmYearNode filmYearNodeQuery)
        {
            // Years combine the same way as languages: each adds its own list to the intersection.
            SelectedFilmYearQueries.Add(filmYearNodeQuery);
        }

        /// <summary>
        /// Takes the current query selections set by the user, and runs the actual query
        /// against all the files in the system.  The outer loop is on the files (subtitles).
        /// </summary>
        public void PerformQuery()
        {
            // Starts from all loaded files and adds one list per selected criterion. Every list is
            // built from the full lookup rather than from the narrowing result, and the order of
            // the calls below does not change which files survive the final intersection.
            SubtitleQueryResultsList.Clear();

            List<List<Subtitle>> resultsMetaList = new List<List<Subtitle>>();
            // This list is always first, so the compiled result keeps SubtitleFileLookup's key
            // order, and with nothing selected the result is every loaded file.
            PerformQuery_AllFiles(resultsMetaList);

            // Item Culling
            PerformQuery_DirectorySelected(resultsMetaList);
            PerformQuery_FilmLanguageSelected(resultsMetaList);
            PerformQuery_FilmYearSelected(resultsMetaList);
            PerformQuery_RegexQuerySelected(resultsMetaList);

            // Whole File Culling
            PerformQuery_Status(resultsMetaList);
            PerformQuery_Path_TooLong(resultsMetaList);
            PerformQuery_FileEncoding(resultsMetaList);
            PerformQuery_FileNewlineType(resultsMetaList);

            // Item Culling
            PerformQuery_Lines(resultsMetaList);
            PerformQuery_Timing(resultsMetaList);
            PerformQuery_Format(resultsMetaList);
            PerformQuery_Filter(resultsMetaList);

            // Serial Intersections of All Query Types
            PerformQuery_CompileResults(resultsMetaList);
        }

        private void PerformQuery_AllFiles(List<List<Subtitle>> resultsMetaList)
        {
            // A copy of the dictionary's values, in key order.
            List<Subtitle> tempRetList = new List<Subtitle>(SubtitleFileLookup.Values);
            resultsMetaList.Add(tempRetList);
        }

        private void PerformQuery_DirectorySelected(List<List<Subtitle>> resultsMetaList)
        {
            // All selected directories feed one list, so they combine as a union: a file in any of
            // the chosen folders qualifies.
            if (SelectedDirTreeNodeQueries.Count > 0)
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (DirTreeNodeQuery thisDirTreeNodeQuery in SelectedDirTreeNodeQueries)
                {
                    PerformQuery_DirectorySelected_Helper(tempRetList, thisDirTreeNodeQuery.DirTreeNode, thisDirTreeNodeQuery.Recursive);
                }
                resultsMetaList.Add(tempRetList);
            }
        }

        /// <summary>
        /// Recursively adds all subfiles to a query
        /// </summary>
        /// <param name="theResultsList"></param>
        /// <param name="theDirTreeNode"></param>
        /// <param name="recursive"></param>
        private void PerformQuery_DirectorySelected_Helper(List<Subtitle> theResultsList, DirTreeNode theDirTreeNode, bool recursive)
        {
            // Adds the node's own files; when recursive it descends through every child node, so a
            // recursive query on C:\m also yields files under C:\m\a\b.
            theResultsList.AddRange(theDirTreeNode.ChildSubtitleFiles);
            if (recursive)
            {
                foreach (DirTreeNode childNode in theDirTreeNode.ChildTreeNodes)
                {
                    PerformQuery_DirectorySelected_Helper(theResultsList, childNode, recursive);
                }
            }
        }

        private void PerformQuery_FilmLanguageSelected(List<List<Subtitle>> resultsMetaList)
        {
            if (SelectedFilmLanguageQueries.Count > 0)
            {
                foreach (FilmLanguageNode theFilmLanguage in SelectedFilmLanguageQueries)
                {
                    // The query is turned into a list at once; it compares the language strings
                    // exactly, so the Unknown node matches only files whose FilmLanguage is empty.
                    IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                                  where matchingSubtitle.FilmLanguage == theFilmLanguage.FilmLanguage
                                                  select matchingSubtitle;
                    List<Subtitle> tempRetList = new List<Subtitle>(query);
                    resultsMetaList.Add(tempRetList);

                }
            }
        }

        private void PerformQuery_FilmYearSelected(List<List<Subtitle>> resultsMetaList)
        {
            if (SelectedFilmYearQueries.Count > 0)
            {
                foreach (FilmYearNode theFilmYear in SelectedFilmYearQueries)
                {
                    // Exact year match; the Unknown node matches only files whose FilmYear is 0.
                    IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                                  where matchingSubtitle.FilmYear == theFilmYear.FilmYear
                                                  select matchingSubtitle;
                    List<Subtitle> tempRetList = new List<Subtitle>(query);
                    resultsMetaList.Add(tempRetList);

                }
            }
        }

        private void PerformQuery_RegexQuerySelected(List<List<Subtitle>> resultsMetaList)
        {
            if (SelectedRegexQueries.Count > 0)
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                List<SubtitleItem> itemRetList;
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    // A file is kept when at least one item matches every selected regex. Example:
                    // regex A matches only item 1 and regex B only item 2, so the per-item
                    // intersection is empty and the file is dropped.
                    itemRetList = ItemQuery_RegexQuery(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }
        }

        private void PerformQuery_Status(List<List<Subtitle>> resultsMetaList)
        {
            // Modified
            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Status_Modified))
            {
                // Status_Modified is an item preset, but here it tests the file-level IsModified
                // flag; FilterSubtitleItemList tests each item's own flag instead.
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.IsModified
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }

            // Unloadable files
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.Status_UnloadableFiles))
            {
                // Each file-status preset adds its own list, so choosing two of them keeps only
                // files that meet both.
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.UnloadableFile
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }

            // Unsavable files
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.Status_Unsavable))
            {
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where !matchingSubtitle.IsSaveable
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }

            // File modified since loaded
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.Status_FileModifiedAfterLoad))
            {
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.IsSrtFileModifiedAfterLoad
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }

            // Files with SRT parsing errors
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.Status_FilesWithErrors))
            {
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.SrtParsingErrorCount > 0
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }

            // Files with warnings
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.Status_FilesWithWarnings))
            {
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.WarningCount > 0
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
        }

        private void PerformQuery_Path_TooLong(List<List<Subtitle>> resultsMetaList)
        {
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.Path_TooLong))
            {
                // Counts the characters of FileFullName: a 246-character path matches, a
                // 245-character one does not.
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.FileFullName.Length > 245
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
        }

        private void PerformQuery_FileEncoding(List<List<Subtitle>> resultsMetaList)
        {
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.FileEncoding_Ansi))
            {
                // The == operator on Encoding compares references, since Encoding does not
                // overload it, so each of these branches matches only files holding that exact
                // shared static instance.
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.FileEncoding == Encoding.Default
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.FileEncoding_Utf8))
            {
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.FileEncoding == Encoding.UTF8
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.FileEncoding_Utf16))
            {
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.FileEncoding == Encoding.Unicode
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.FileEncoding_Utf16be))
            {
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.FileEncoding == Encoding.BigEndianUnicode
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.FileEncoding_Utf32))
            {
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.FileEncoding == Encoding.UTF32
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.FileEncoding_Utf32be))
            {
                // FileHelper makes a new big-endian UTF-32 encoding for each file, so this check
                // compares by Equals rather than by reference.
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where new UTF32Encoding(true, true).Equals(matchingSubtitle.FileEncoding)
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.FileEncoding_AlternateCodePage))
            {
                // Keeps files whose encoding object is none of these five shared instances,
                // compared by reference.
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.FileEncoding != Encoding.Default &&
                                              matchingSubtitle.FileEncoding != Encoding.UTF8 &&
                                              matchingSubtitle.FileEncoding != Encoding.Unicode &&
                                              matchingSubtitle.FileEncoding != Encoding.BigEndianUnicode &&
                                              matchingSubtitle.FileEncoding != Encoding.UTF32
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
        }
        private void PerformQuery_FileNewlineType(List<List<Subtitle>> resultsMetaList)
        {
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.FileNewlineType_Windows))
            {
                // Each file has one stored NewlineType, so it matches exactly one of these
                // presets; selecting two different ones leaves no file.
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.FileNewlineType == NewlineType.Windows
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.FileNewlineType_Linux))
            {
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.FileNewlineType == NewlineType.Linux
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.FileNewlineType_Mac))
            {
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.FileNewlineType == NewlineType.Mac
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.FileNewlineType_Mixed))
            {
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.FileNewlineType == NewlineType.Mixed
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.FileNewlineType_Unknown))
            {
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.FileNewlineType == NewlineType.Unknown
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }
        }

        private void PerformQuery_Timing(List<List<Subtitle>> resultsMetaList)
        {
            // Touching Items Count is a meta data written by the loading and saving
            // steps that can be used here to avoid touching each line.
            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Timing_Touching))
            {
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.TouchingItemsCount > 0
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }

            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Timing_Overlapping))
            {
                // Overlapping uses the stored per-file count in the same way as touching, without
                // scanning items.
                IEnumerable<Subtitle> query = from matchingSubtitle in SubtitleFileLookup.Values
                                              where matchingSubtitle.OverlappingItemsCount > 0
                                              select matchingSubtitle;
                List<Subtitle> tempRetList = new List<Subtitle>(query);
                resultsMetaList.Add(tempRetList);
            }

            // Shared by the scans below; each scan refills it for the current file and only checks
            // whether it is empty.
            List<SubtitleItem> itemRetList;

            // Negative durations (ok to do a negate to a positive)
            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Timing_NegativeDuration))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    itemRetList = ItemQuery_Timing_NegativeDuration(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }
            // Timing Too Short
            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Timing_TooShort))
            {
                // ItemQuery_Timing_TooShort reads the threshold setting again for every file it is
                // given.
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    itemRetList = ItemQuery_Timing_TooShort(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }
            // Timing Too Long
            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Timing_TooLong))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    itemRetList = ItemQuery_Timing_TooLong(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }

            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Timing_OutOfOrder))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    itemRetList = ItemQuery_Timing_OutOfOrder(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }
        }

        private void PerformQuery_Lines(List<List<Subtitle>> resultsMetaList)
        {
            // Lines_3 matches exactly three lines and Lines_4Plus four or more, so selecting both
            // keeps files that have at least one item of each kind, since the match is per file
            // here.
            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Lines_Empty))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    List<SubtitleItem> itemRetList = ItemQuery_Lines_Empty(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }
            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Lines_3))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    List<SubtitleItem> itemRetList = ItemQuery_Lines_3(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }
            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Lines_4Plus))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    List<SubtitleItem> itemRetList = ItemQuery_Lines_4Plus(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }
        }

        private void PerformQuery_Format(List<List<Subtitle>> resultsMetaList)
        {
            // Each format preset keeps a file when any of its items matches; the tests themselves
            // live in the ItemQuery_Format methods below.
            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_MismatchedCodes))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    List<SubtitleItem> itemRetList = ItemQuery_Format_MismatchedCodes(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }

            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_TooManyCodes))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    List<SubtitleItem> itemRetList = ItemQuery_Format_TooManyCodes(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }

            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_ContainsPositioning))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    List<SubtitleItem> itemRetList = ItemQuery_Format_ContainsPositioning(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }

            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_ContainsColor))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    List<SubtitleItem> itemRetList = ItemQuery_Format_ContainsColor(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }

            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_ContainsItalics))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    List<SubtitleItem> itemRetList = ItemQuery_Format_ContainsItalics(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }

            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_ContainsBolding))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    List<SubtitleItem> itemRetList = ItemQuery_Format_ContainsBolding(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }

            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_ContainsUnderlining))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    List<SubtitleItem> itemRetList = ItemQuery_Format_ContainsUnderlining(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }

            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_ContainsExtraWhitespace))
            {
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    List<SubtitleItem> itemRetList = ItemQuery_Format_ContainsExtraWhitespace(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }
        }

        private void PerformQuery_Filter(List<List<Subtitle>> resultsMetaList)
        {
            if (SelectedPresetFileQueries.Contains(PresetFileQueryType.Filter_FileName))
            {
                // Plain mode is a case-insensitive substring test on the full path, so an empty
                // filter matches every file. Regex mode calls Regex.IsMatch with no options, which
                // is case-sensitive, so "abc" finds ABC.srt only in plain mode.
                if (!ActiveFilterRegexEnabled)
                {
                    IEnumerable<Subtitle> query = from theSub in SubtitleFileLookup.Values
                                                  where theSub.FileFullName.IndexOf(ActiveFilterFileName, StringComparison.CurrentCultureIgnoreCase) >= 0
                                                  select theSub;
                    List<Subtitle> tempRetList = new List<Subtitle>(query);
                    resultsMetaList.Add(tempRetList);
                }
                else
                {
                    // An invalid pattern makes Regex.IsMatch throw ArgumentException while the
                    // list is built, which leaves the already cleared SubtitleQueryResultsList
                    // empty.
                    IEnumerable<Subtitle> query =   from theSub in SubtitleFileLookup.Values
                                                    where Regex.IsMatch(theSub.FileFullName, ActiveFilterFileName)
                                                    select theSub;
                    List<Subtitle> tempRetList = new List<Subtitle>(query);
                    resultsMetaList.Add(tempRetList);
                }
            }

            if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Filter_ItemText))
            {
                // Keeps a file when any item passes ItemQuery_FilterQuery; with an empty filter
                // text every item passes, so only files with no items drop out.
                List<Subtitle> tempRetList = new List<Subtitle>();
                foreach (Subtitle theSub in SubtitleFileLookup.Values)
                {
                    List<SubtitleItem> itemRetList = ItemQuery_FilterQuery(theSub);
                    if (itemRetList.Count > 0)
                    {
                        tempRetList.Add(theSub);
                    }
                }
                resultsMetaList.Add(tempRetList);
            }
        }

        /// <summary>
        /// Item culling test methods
        /// </summary>
        /// <param name="theSub"></param>
        /// <returns></returns>
        private List<SubtitleItem> ItemQuery_Status_Modified(Subtitle theSub)
        {
            // The item-level counterpart of the file IsModified test, called only from
            // FilterSubtitleItemList.
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where matchingSubtitleItem.IsModified
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        /// <summary>
        /// This matches items with no characters.
        /// </summary>
        private List<SubtitleItem> ItemQuery_Lines_Empty(Subtitle theSub)
        {
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where matchingSubtitleItem.CharacterCount == 0
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        private List<SubtitleItem> ItemQuery_Lines_3(Subtitle theSub)
        {
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where matchingSubtitleItem.LineCount == 3
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        private List<SubtitleItem> ItemQuery_Lines_4Plus(Subtitle theSub)
        {
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where matchingSubtitleItem.LineCount >= 4
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        /// <summary>
        /// Called only from FilterSubtitleItemList; PerformQuery uses the file's stored count
        /// instead.
        /// </summary>
        private List<SubtitleItem> ItemQuery_Timing_Touching(Subtitle theSub)
        {
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where matchingSubtitleItem.IsTouching
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        /// <summary>
        /// Like the touching test, only FilterSubtitleItemList uses this per-item scan.
        /// </summary>
        private List<SubtitleItem> ItemQuery_Timing_Overlapping(Subtitle theSub)
        {
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where matchingSubtitleItem.IsOverlapping
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        private List<SubtitleItem> ItemQuery_Timing_NegativeDuration(Subtitle theSub)
        {
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where matchingSubtitleItem.IsNegativeDuration
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        private List<SubtitleItem> ItemQuery_Timing_TooShort(Subtitle theSub)
        {
            // The threshold comes from user settings on each call, so a changed setting takes
            // effect on the next query without reloading any file.
            var tooShort = Properties.Settings.Default.HeuristicsItemTooShort;
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where matchingSubtitleItem.IsTimingTooShortValue(tooShort)
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        private List<SubtitleItem> ItemQuery_Timing_TooLong(Subtitle theSub)
        {
            // Same as the too-short test, with its own setting read on each call.
            var tooLong = Properties.Settings.Default.HeuristicsItemTooLong;
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where matchingSubtitleItem.IsTimingTooLongValue(tooLong)
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        private List<SubtitleItem> ItemQuery_Timing_OutOfOrder(Subtitle theSub)
        {
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where matchingSubtitleItem.IsOutOfOrder
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        private List<SubtitleItem> ItemQuery_Format_MismatchedCodes(Subtitle theSub)
        {
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where matchingSubtitleItem.FormattingCodesMismatchCount > 0
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        private List<SubtitleItem> ItemQuery_Format_TooManyCodes(Subtitle theSub)
        {
            // More than four codes: an item with five matches, one with four does not.
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where matchingSubtitleItem.FormattingCodesCount > 4
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        /// <summary>
        /// The [^}]* part keeps the match inside one brace block, so in "{\i1} \an8" the second
        /// backslash sits outside any braces and does not count.
        /// </summary>
        private List<SubtitleItem> ItemQuery_Format_ContainsPositioning(Subtitle theSub)
        {
            // Override tags such as {\an8}, {\a6} or {\pos(320,240)}, alone or among other tags
            // in one block.
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where Regex.IsMatch(
                                                matchingSubtitleItem.Text,
                                                "\\{[^}]*\\\\(an?[0-9]|pos\\()")
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        /// <summary>
        /// Accepts angle or square brackets, and the color attribute must come before the tag's
        /// closing bracket: &lt;font color="red"&gt; and [FONT COLOR=red] match, &lt;font
        /// face="x"&gt; does not.
        /// </summary>
        private List<SubtitleItem> ItemQuery_Format_ContainsColor(Subtitle theSub)
        {
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where Regex.IsMatch(
                                                matchingSubtitleItem.Text,
                                                "[<\\[]font[^>\\]]*color",
                                                RegexOptions.IgnoreCase)
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        /// <summary>
        /// Matches opening or closing tags in either bracket style and any case, such as &lt;i&gt;,
        /// &lt;/I&gt; or [/i]; a tag with attributes such as &lt;i x&gt; is not matched, while
        /// mixed brackets such as &lt;i] are.
        /// </summary>
        private List<SubtitleItem> ItemQuery_Format_ContainsItalics(Subtitle theSub)
        {
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where Regex.IsMatch(
                                                matchingSubtitleItem.Text,
                                                "[<\\[]/?i[>\\]]",
                                                RegexOptions.IgnoreCase)
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        /// <summary>
        /// Same shape as the italics test with b in place of i.
        /// </summary>
        private List<SubtitleItem> ItemQuery_Format_ContainsBolding(Subtitle theSub)
        {
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where Regex.IsMatch(
                                                matchingSubtitleItem.Text,
                                                "[<\\[]/?b[>\\]]",
                                                RegexOptions.IgnoreCase)
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        /// <summary>
        /// Same shape as the italics test with u in place of i.
        /// </summary>
        private List<SubtitleItem> ItemQuery_Format_ContainsUnderlining(Subtitle theSub)
        {
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where Regex.IsMatch(
                                                matchingSubtitleItem.Text,
                                                "[<\\[]/?u[>\\]]",
                                                RegexOptions.IgnoreCase)
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        /// <summary>
        /// Looks for two spaces in a row, or a space at the start or end of a line, since Multiline
        /// makes ^ and $ work per line; only the space character is checked, not tabs. "Hi  there"
        /// and " Hi" match, "Hi there" does not.
        /// </summary>
        private List<SubtitleItem> ItemQuery_Format_ContainsExtraWhitespace(Subtitle theSub)
        {
            IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                              where Regex.IsMatch(
                                                matchingSubtitleItem.Text,
                                                "  |^ | $",
                                                RegexOptions.Multiline)
                                              select matchingSubtitleItem;
            List<SubtitleItem> tempRetList = new List<SubtitleItem>(query);
            return tempRetList;
        }

        /// <summary>
        /// This method takes a RegexQuery, tests it against a subtitle, updates the tree node for the UI, and returns the culled result set.
        /// </summary>
        /// <param name="theSub"></param>
        /// <returns></returns>
        private List<SubtitleItem> ItemQuery_RegexQuery(Subtitle theSub)
        {
            // One deferred query per selected regex; each runs Regex.IsMatch on every item only
            // when the result list is built below, and an invalid pattern throws ArgumentException
            // at that point. The foreach gives each iteration its own theRegexQuery, so every
            // deferred query keeps its own pattern and options.
            List<IEnumerable<SubtitleItem>> intersectList = new List<IEnumerable<SubtitleItem>>();
            foreach (RegexQuery theRegexQuery in SelectedRegexQueries)
            {
                if (theRegexQuery.Scope == RegexQueryScope.Text)
                {
                    IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                                      where Regex.IsMatch(matchingSubtitleItem.Text, theRegexQuery.RegexQueryString, theRegexQuery.RegexOptions)
                                                      select matchingSubtitleItem;
                    intersectList.Add(query);
                }
                else if (theRegexQuery.Scope == RegexQueryScope.TextWithoutCodes)
                {
                    IEnumerable<SubtitleItem> query = from matchingSubtitleItem in theSub.SubtitleItems
                                                      where Regex.IsMatch(matchingSubtitleItem.TextWithFormatCodesRemoved, theRegexQuery.RegexQueryString, theRegexQuery.RegexOptions)
                                                      select matchingSubtitleItem;
                    intersectList.Add(query);
                }
                else
                {
                    // Text || TextWithoutCodes
                    IEnumerable<SubtitleItem> query1 = from matchingSubtitleItem in theSub.SubtitleItems
                                                       where Regex.IsMatch(matchingSubtitleItem.Text, theRegexQuery.RegexQueryString, theRegexQuery.RegexOptions)
                                                       select matchingSubtitleItem;
                    // Any scope other than the two above tests both the raw text and the text with
                    // codes stripped, keeping an item if either matches; Union also lists an item
                    // that matched both only once.
                    IEnumerable<SubtitleItem> query2 = from matchingSubtitleItem in theSub.SubtitleItems
                                                       where Regex.IsMatch(matchingSubtitleItem.TextWithFormatCodesRemoved, theRegexQuery.RegexQueryString, theRegexQuery.RegexOptions)
                                                       select matchingSubtitleItem;
                    IEnumerable<SubtitleItem> mergedQuery = query1.Union(query2);
                    intersectList.Add(mergedQuery);

                }
            }
            List<SubtitleItem> retList;
            // The results of the separate regexes are intersected, so an item must match every one
            // of them; with none selected the result is empty. Intersect keeps the first list's
            // item order and drops duplicates.
            switch (intersectList.Count)
            {
                case 0:
                    retList = new List<SubtitleItem>();
                    break;
                case 1:
                    retList = new List<SubtitleItem>(intersectList[0]);
                    break;
                default:
                    retList = new List<SubtitleItem>(intersectList[0]);
                    for (int i = 1; i < intersectList.Count; i++)
                    {
                        retList = new List<SubtitleItem>(retList.Intersect(intersectList[i]));
                    }
                    break;
            };
            return retList;
        }

        /// <summary>
        /// This method takes a Filter on a query around the ItemText (also does a match test on the regular filter).
        /// </summary>
        /// <param name="theSub"></param>
        /// <returns></returns>
        private List<SubtitleItem> ItemQuery_FilterQuery(Subtitle theSub)
        {
            // Uses the Active snapshot, not the live filter text. Plain mode is a case-insensitive
            // substring test where an empty string matches every item; regex mode is
            // case-sensitive and throws ArgumentException on an invalid pattern.
            if (!ActiveFilterRegexEnabled)
            {
                IEnumerable<SubtitleItem> query = from theSubItem in theSub.SubtitleItems
                                                  where theSubItem.Text.IndexOf(ActiveFilterItemText, StringComparison.CurrentCultureIgnoreCase) >= 0
                                                  select theSubItem;

                List<SubtitleItem> retList = new List<SubtitleItem>(query);
                return retList;
            }
            else
            {
                IEnumerable<SubtitleItem> query = from theSubItem in theSub.SubtitleItems
                                                  where Regex.IsMatch(theSubItem.Text, ActiveFilterItemText)
                                                  select theSubItem;
                List<SubtitleItem> retList = new List<SubtitleItem>(query);
                return retList;
            }

        }

        /// <summary>
        /// This method takes a list of query results (a list of lists of files), and performs the serial intersections to form the
        /// final result set and stuff them into the tree nodes for the UI.
        /// </summary>
        /// <param name="resultsMetaList"></param>
        private void PerformQuery_CompileResults(List<List<Subtitle>> resultsMetaList)
        {
            List<Subtitle> tempRetList;
            // PerformQuery always supplies the all-files list first, so the count is at least one
            // there. With one list the copy is used as is; with more, each Intersect keeps the
            // running list's order and drops duplicates, so a file listed twice by overlapping
            // folder queries appears once.
            switch (resultsMetaList.Count)
            {
                case 0:
                    tempRetList = new List<Subtitle>();
                    break;
                case 1:
                    tempRetList = new List<Subtitle>(resultsMetaList[0]);
                    break;
                default:
                    tempRetList = new List<Subtitle>(resultsMetaList[0]);
                    for (int i = 1; i < resultsMetaList.Count; i++)
                    {
                        IEnumerable<Subtitle> t = tempRetList.Intersect(resultsMetaList[i]);
                        tempRetList = new List<Subtitle>(t);
                    }
                    break;
            };
            // Appended to the list cleared at the start of PerformQuery, so
            // SubtitleQueryResultsList keeps the same object across queries.
            SubtitleQueryResultsList.AddRange(tempRetList);
        }

        /// <summary>
        /// Applies only the item-level selections to one file's items; directory, language, year
        /// and file-level presets do not narrow items here. With no item presets and no regex
        /// queries every item is returned in its original order.
        /// </summary>
        public List<SubtitleItem> FilterSubtitleItemList(Subtitle theSubtitle)
        {
            List<SubtitleItem> tempRetList = new List<SubtitleItem>();
            if (SelectedPresetItemQueries.Count == 0 && SelectedRegexQueries.Count == 0)
            {
                tempRetList.AddRange(theSubtitle.SubtitleItems);
            }
            else
            {
                List<List<SubtitleItem>> resultsMetaItemList = new List<List<SubtitleItem>>();
                // Each selected kind adds one list and the lists are intersected, so selections
                // combine per item: with Lines_3 and Format_ContainsItalics chosen, only
                // three-line items with an italic tag remain. Lines_3 with Lines_4Plus leaves no
                // item, even though PerformQuery keeps a file holding one item of each.
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Status_Modified))
                {
                    resultsMetaItemList.Add(ItemQuery_Status_Modified(theSubtitle));
                }
                // These tests were ported from the heuristics tests.  They are inelegant but work.
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Lines_Empty))
                {
                    resultsMetaItemList.Add(ItemQuery_Lines_Empty(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Lines_3))
                {
                    resultsMetaItemList.Add(ItemQuery_Lines_3(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Lines_4Plus))
                {
                    resultsMetaItemList.Add(ItemQuery_Lines_4Plus(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Timing_Touching))
                {
                    resultsMetaItemList.Add(ItemQuery_Timing_Touching(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Timing_Overlapping))
                {
                    resultsMetaItemList.Add(ItemQuery_Timing_Overlapping(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Timing_NegativeDuration))
                {
                    resultsMetaItemList.Add(ItemQuery_Timing_NegativeDuration(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Timing_TooShort))
                {
                    resultsMetaItemList.Add(ItemQuery_Timing_TooShort(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Timing_TooLong))
                {
                    resultsMetaItemList.Add(ItemQuery_Timing_TooLong(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Timing_OutOfOrder))
                {
                    resultsMetaItemList.Add(ItemQuery_Timing_OutOfOrder(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_MismatchedCodes))
                {
                    resultsMetaItemList.Add(ItemQuery_Format_MismatchedCodes(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_TooManyCodes))
                {
                    resultsMetaItemList.Add(ItemQuery_Format_TooManyCodes(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_ContainsPositioning))
                {
                    resultsMetaItemList.Add(ItemQuery_Format_ContainsPositioning(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_ContainsColor))
                {
                    resultsMetaItemList.Add(ItemQuery_Format_ContainsColor(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_ContainsItalics))
                {
                    resultsMetaItemList.Add(ItemQuery_Format_ContainsItalics(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_ContainsBolding))
                {
                    resultsMetaItemList.Add(ItemQuery_Format_ContainsBolding(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_ContainsUnderlining))
                {
                    resultsMetaItemList.Add(ItemQuery_Format_ContainsUnderlining(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Format_ContainsExtraWhitespace))
                {
                    resultsMetaItemList.Add(ItemQuery_Format_ContainsExtraWhitespace(theSubtitle));
                }
                if (SelectedRegexQueries.Count > 0)
                {
                    resultsMetaItemList.Add(ItemQuery_RegexQuery(theSubtitle));
                }
                if (SelectedPresetItemQueries.Contains(PresetItemQueryType.Filter_ItemText))
                {
                    resultsMetaItemList.Add(ItemQuery_FilterQuery(theSubtitle));
                }

                // Intersection
                List<SubtitleItem> tempItemList;
                // Intersect keeps the first list's order, which is the file's item order, so the
                // remaining items stay in subtitle order; with no list built the result is empty.
                switch (resultsMetaItemList.Count)
                {
                    case 0:
                        tempItemList = new List<SubtitleItem>();
                        break;
                    case 1:
                        tempItemList = new List<SubtitleItem>(resultsMetaItemList[0]);
                        break;
                    default:
                        tempItemList = new List<SubtitleItem>(resultsMetaItemList[0]);
                        for (int i = 1; i < resultsMetaItemList.Count; i++)
                        {
                            tempItemList = new List<SubtitleItem>(tempItemList.Intersect(resultsMetaItemList[i]));
                        }
                        break;
                };
                tempRetList.AddRange(tempItemList);
            }
            return tempRetList;
        }

        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Standard WPF INotify methods for binding is either direction between model and UI
        /// </summary>
        /// <param name="info"></param>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name only when at least one handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        public void NotifyPropertyChanged_All()
        {
            // Raises twelve fixed names in sequence for every filter or UiIsFree change; a
            // property missing from this list, such as the Active filters, gets no notification
            // from these setters.
            NotifyPropertyChanged("UiIsFree");
            NotifyPropertyChanged("Assembly");
            NotifyPropertyChanged("ApplicationTitle");
            NotifyPropertyChanged("DirTreeRoot");
            NotifyPropertyChanged("FileMatches");
            NotifyPropertyChanged("ItemMatches");
            NotifyPropertyChanged("FilmLanguageList");
            NotifyPropertyChanged("FilmYearList");
            NotifyPropertyChanged("ModifiedSubtitleCount");
            NotifyPropertyChanged("FilterFileName");
            NotifyPropertyChanged("FilterItemText");
            NotifyPropertyChanged("FilterRegexEnabled");
        }
        #endregion
    }
}
