/*
 * Declares the application's own routed UI commands as shared static instances that markup and
 * code-behind can refer to. Each command carries a display text, a name and SubHubCommands as its
 * owner type; only OpenAllInDir and SaveAll also carry a keyboard gesture. A RoutedUICommand does
 * nothing by itself. Invoking it raises routed CanExecute and Executed events, and the work
 * happens only in a CommandBinding found on an element along that route. A command source whose
 * command finds no binding that allows it is shown disabled.
 */
using System.Windows.Input;

namespace SubHubWpf
{
    /// <summary>
    /// Only static members are declared, so no instance is ever needed. The static field
    /// initializers run before any of these members is first read. Every window then shares the
    /// same command objects, which is what lets a CommandBinding match a command by reference.
    /// </summary>
    public class SubHubCommands
    {
        /// <summary>
        /// The first argument is the Text a MenuItem shows when it has no Header of its own, and
        /// the second is the command's Name. Both are the same string here, so menu wording comes
        /// from this string unless markup overrides it.
        /// </summary>
        private static RoutedUICommand _OpenWithAltEncoding = new RoutedUICommand("OpenWithAltEncoding", "OpenWithAltEncoding", typeof(SubHubCommands));
        /// <summary>
        /// A getter-only property over a private field means the instance cannot be replaced after
        /// initialization, and markup can reach it with x:Static.
        /// </summary>
        public static RoutedUICommand OpenWithAltEncoding { get { return _OpenWithAltEncoding; } }

        /// <summary>
        /// The InputGestureCollection makes Ctrl+Shift+O raise this command when it is pressed with
        /// focus inside an element that has a binding for it. The third KeyGesture argument is only
        /// the text shown beside a menu entry. The Name here is OpenAllInDirectory, while the
        /// property is called OpenAllInDir.
        /// </summary>
        private static RoutedUICommand _OpenAllInDir = new RoutedUICommand("OpenAllInDirectory", "OpenAllInDirectory", typeof(SubHubCommands), new InputGestureCollection() { new KeyGesture(Key.O, ModifierKeys.Control | ModifierKeys.Shift, "Ctrl+Shift+O") });
        public static RoutedUICommand OpenAllInDir { get { return _OpenAllInDir; } }

        /// <summary>
        /// This command and most below have no gesture. They can only be raised by a command source
        /// such as a menu item or button, or by calling Execute in code.
        /// </summary>
        private static RoutedUICommand _CloseDir = new RoutedUICommand("CloseDir", "CloseDir", typeof(SubHubCommands));
        public static RoutedUICommand CloseDir { get { return _CloseDir; } }

        private static RoutedUICommand _Reload = new RoutedUICommand("Reload", "Reload", typeof(SubHubCommands));
        public static RoutedUICommand Reload { get { return _Reload; } }

        /// <summary>
        /// Ctrl+O and Ctrl+S are the default gestures of WPF's ApplicationCommands.Open and
        /// ApplicationCommands.Save. Adding Shift keeps this gesture, and the Ctrl+Shift+O one
        /// above, apart from those.
        /// </summary>
        private static RoutedUICommand _SaveAll = new RoutedUICommand("SaveAll", "SaveAll", typeof(SubHubCommands), new InputGestureCollection() { new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift, "Ctrl+Shift+S") });
        public static RoutedUICommand SaveAll { get { return _SaveAll; } }
        
        private static RoutedUICommand _ExportAsHtml = new RoutedUICommand("ExportAsHtml", "ExportAsHtml", typeof(SubHubCommands));
        public static RoutedUICommand ExportAsHtml { get { return _ExportAsHtml; } }


        private static RoutedUICommand _Rename = new RoutedUICommand("Rename", "Rename", typeof(SubHubCommands));
        public static RoutedUICommand Rename { get { return _Rename; } }


        private static RoutedUICommand _ChangeLanguage = new RoutedUICommand("ChangeLanguage", "ChangeLanguage", typeof(SubHubCommands));
        public static RoutedUICommand ChangeLanguage { get { return _ChangeLanguage; } }

        

        private static RoutedUICommand _Exit = new RoutedUICommand("Exit", "Exit", typeof(SubHubCommands));
        public static RoutedUICommand Exit { get { return _Exit; } }

        private static RoutedUICommand _ViewSrtFile = new RoutedUICommand("ViewSrtFile", "ViewSrtFile", typeof(SubHubCommands));
        public static RoutedUICommand ViewSrtFile { get { return _ViewSrtFile; } }

        private static RoutedUICommand _ViewErrors = new RoutedUICommand("ViewErrors", "ViewErrors", typeof(SubHubCommands));
        public static RoutedUICommand ViewErrors { get { return _ViewErrors; } }

        /// <summary>
        /// Each target encoding is its own command rather than one command with a CommandParameter.
        /// A handler therefore tells the targets apart by which instance it received, and each menu
        /// entry can be enabled by its own CanExecute handler.
        /// </summary>
        private static RoutedUICommand _ChangeFileEncodingToAnsi = new RoutedUICommand("ChangeFileEncodingToAnsi", "ChangeFileEncodingToAnsi", typeof(SubHubCommands));
        public static RoutedUICommand ChangeFileEncodingToAnsi { get { return _ChangeFileEncodingToAnsi; } }

        private static RoutedUICommand _ChangeFileEncodingToUtf8 = new RoutedUICommand("ChangeFileEncodingToUtf8", "ChangeFileEncodingToUtf8", typeof(SubHubCommands));
        public static RoutedUICommand ChangeFileEncodingToUtf8 { get { return _ChangeFileEncodingToUtf8; } }

        private static RoutedUICommand _ChangeFileEncodingToUtf16 = new RoutedUICommand("ChangeFileEncodingToUtf16", "ChangeFileEncodingToUtf16", typeof(SubHubCommands));
        public static RoutedUICommand ChangeFileEncodingToUtf16 { get { return _ChangeFileEncodingToUtf16; } }
        
        private static RoutedUICommand _ChangeFileEncodingToUtf16be = new RoutedUICommand("ChangeFileEncodingToUtf16be", "ChangeFileEncodingToUtf16be", typeof(SubHubCommands));
        public static RoutedUICommand ChangeFileEncodingToUtf16be { get { return _ChangeFileEncodingToUtf16be; } }

        /// <summary>
        /// The line-ending targets follow the same one-command-per-target pattern. These three are
        /// the only line-ending choices declared here.
        /// </summary>
        private static RoutedUICommand _ChangeLineEndingsToWindows = new RoutedUICommand("ChangeLineEndingsToWindows", "ChangeLineEndingsToWindows", typeof(SubHubCommands));
        public static RoutedUICommand ChangeLineEndingsToWindows { get { return _ChangeLineEndingsToWindows; } }

        private static RoutedUICommand _ChangeLineEndingsToLinux = new RoutedUICommand("ChangeLineEndingsToLinux", "ChangeLineEndingsToLinux", typeof(SubHubCommands));
        public static RoutedUICommand ChangeLineEndingsToLinux { get { return _ChangeLineEndingsToLinux; } }

        private static RoutedUICommand _ChangeLineEndingsToMac = new RoutedUICommand("ChangeLineEndingsToMac", "ChangeLineEndingsToMac", typeof(SubHubCommands));
        public static RoutedUICommand ChangeLineEndingsToMac { get { return _ChangeLineEndingsToMac; } }

        /// <summary>
        /// The property names carry an Item prefix, but the Name strings for the two insert
        /// commands do not (InsertAbove, InsertBelow). The later item commands repeat their
        /// property name, so code that looks a command up by Name must use the string given here.
        /// </summary>
        private static RoutedUICommand _ItemInsertAbove = new RoutedUICommand("InsertAbove", "InsertAbove", typeof(SubHubCommands));
        public static RoutedUICommand ItemInsertAbove { get { return _ItemInsertAbove; } }

        private static RoutedUICommand _ItemInsertBelow = new RoutedUICommand("InsertBelow", "InsertBelow", typeof(SubHubCommands));
        public static RoutedUICommand ItemInsertBelow { get { return _ItemInsertBelow; } }

        private static RoutedUICommand _ItemRevert = new RoutedUICommand("ItemRevert", "ItemRevert", typeof(SubHubCommands));
        public static RoutedUICommand ItemRevert { get { return _ItemRevert; } }

        private static RoutedUICommand _ItemDelete = new RoutedUICommand("ItemDelete", "ItemDelete", typeof(SubHubCommands));
        public static RoutedUICommand ItemDelete { get { return _ItemDelete; } }

        /// <summary>
        /// The item-editing commands share no gesture and no parameter, so every one of them acts
        /// through whatever binding handles it on the focused element's route.
        /// </summary>
        private static RoutedUICommand _ItemMergeWithFollowing = new RoutedUICommand("ItemMergeWithFollowing", "ItemMergeWithFollowing", typeof(SubHubCommands));
        public static RoutedUICommand ItemMergeWithFollowing { get { return _ItemMergeWithFollowing; } }
        
        private static RoutedUICommand _ItemSplit = new RoutedUICommand("ItemSplit", "ItemSplit", typeof(SubHubCommands));
        public static RoutedUICommand ItemSplit { get { return _ItemSplit; } }

        private static RoutedUICommand _PostOcrCleanup = new RoutedUICommand("PostOcrCleanup", "PostOcrCleanup", typeof(SubHubCommands));
        public static RoutedUICommand PostOcrCleanup { get { return _PostOcrCleanup; } }

        private static RoutedUICommand _ItemAutoMergeExactRepeats = new RoutedUICommand("ItemAutoMergeExactRepeats", "ItemAutoMergeExactRepeats", typeof(SubHubCommands));
        public static RoutedUICommand ItemAutoMergeExactRepeats { get { return _ItemAutoMergeExactRepeats; } }

        private static RoutedUICommand _ItemAutoAdjustTouchingItems = new RoutedUICommand("ItemAutoAdjustTouchingItems", "ItemAutoAdjustTouchingItems", typeof(SubHubCommands));
        public static RoutedUICommand ItemAutoAdjustTouchingItems { get { return _ItemAutoAdjustTouchingItems; } }

        /// <summary>
        /// The regex query commands form a set of add, duplicate, edit and remove, plus two apply
        /// commands. Each of these is its own instance, one per target named.
        /// </summary>
        private static RoutedUICommand _RegexQueryAdd = new RoutedUICommand("RegexQueryAdd", "RegexQueryAdd", typeof(SubHubCommands));
        public static RoutedUICommand RegexQueryAdd { get { return _RegexQueryAdd; } }

        private static RoutedUICommand _RegexQueryDuplicate = new RoutedUICommand("RegexQueryDuplicate", "RegexQueryDuplicate", typeof(SubHubCommands));
        public static RoutedUICommand RegexQueryDuplicate { get { return _RegexQueryDuplicate; } }

        private static RoutedUICommand _RegexQueryEdit = new RoutedUICommand("RegexQueryEdit", "RegexQueryEdit", typeof(SubHubCommands));
        public static RoutedUICommand RegexQueryEdit { get { return _RegexQueryEdit; } }

        private static RoutedUICommand _RegexQueryRemove = new RoutedUICommand("RegexQueryRemove", "RegexQueryRemove", typeof(SubHubCommands));
        public static RoutedUICommand RegexQueryRemove { get { return _RegexQueryRemove; } }

        private static RoutedUICommand _RegexQueryApplyToSelectedItems = new RoutedUICommand("RegexQueryApplyToSelectedItems", "RegexQueryApplyToSelectedItems", typeof(SubHubCommands));
        public static RoutedUICommand RegexQueryApplyToSelectedItems { get { return _RegexQueryApplyToSelectedItems; } }

        private static RoutedUICommand _RegexQueryApplyToSelectedFiles = new RoutedUICommand("RegexQueryApplyToSelectedFiles", "RegexQueryApplyToSelectedFiles", typeof(SubHubCommands));
        public static RoutedUICommand RegexQueryApplyToSelectedFiles { get { return _RegexQueryApplyToSelectedFiles; } }

        /// <summary>
        /// The LangMap commands declare add, edit and remove, with no duplicate command like the
        /// regex set above has.
        /// </summary>
        private static RoutedUICommand _LangMapAdd = new RoutedUICommand("LangMapAdd", "LangMapAdd", typeof(SubHubCommands));
        public static RoutedUICommand LangMapAdd { get { return _LangMapAdd; } }

        private static RoutedUICommand _LangMapEdit = new RoutedUICommand("LangMapEdit", "LangMapEdit", typeof(SubHubCommands));
        public static RoutedUICommand LangMapEdit { get { return _LangMapEdit; } }

        private static RoutedUICommand _LangMapRemove = new RoutedUICommand("LangMapRemove", "LangMapRemove", typeof(SubHubCommands));
        public static RoutedUICommand LangMapRemove { get { return _LangMapRemove; } }

        /// <summary>
        /// Like every command here, these two are created with SubHubCommands as owner type and no
        /// gesture, so they are raised only through a command source or by code.
        /// </summary>
        private static RoutedUICommand _EditOptions = new RoutedUICommand("EditOptions", "EditOptions", typeof(SubHubCommands));
        public static RoutedUICommand EditOptions { get { return _EditOptions; } }

        private static RoutedUICommand _About = new RoutedUICommand("About", "About", typeof(SubHubCommands));
        public static RoutedUICommand About { get { return _About; } }
    }
}
