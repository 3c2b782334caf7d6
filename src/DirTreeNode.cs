/*
 * Models one directory as a node in a bindable tree, holding its parent, its child directory nodes
 * and its subtitles. At construction each node classifies itself as a network share root, a drive
 * root or an ordinary folder. Its icon follows from that class and, for folders, from whether it
 * holds subtitles. Every setter and every _Add/_Remove/_Clear helper raises notifications for all
 * bound names at once, so computed values like Icon refresh along with the collections.
 * DirTreeNodeIconConverter maps a node to an icon file path for bindings that use a path instead
 * of the Icon property.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace SubHubWpf
{
    public class DirTreeNode : INotifyPropertyChanged
    {
        /// <summary>
        /// Loaded once by the static constructor and shared by every node, so Icon hands out the
        /// same image instances rather than building one per node.
        /// </summary>
        private static BitmapImage _Icon_FolderEmpty;
        private static BitmapImage _Icon_FolderWithSubtitles;
        private static BitmapImage _Icon_FolderWithErrors;
        private static BitmapImage _Icon_Drive;
        private static BitmapImage _Icon_NetworkShare;

        static DirTreeNode()
        {
            Uri iconFolderEmptyUri = new Uri("Graphics/folder.png", UriKind.RelativeOrAbsolute);
            _Icon_FolderEmpty = new BitmapImage(iconFolderEmptyUri);

            Uri iconFolderWithSubtitlesUri = new Uri("Graphics/folder_page_white.png", UriKind.RelativeOrAbsolute);
            _Icon_FolderWithSubtitles = new BitmapImage(iconFolderWithSubtitlesUri);

            Uri iconFolderWithErrorsUri = new Uri("Graphics/folder_error.png", UriKind.RelativeOrAbsolute);
            _Icon_FolderWithErrors = new BitmapImage(iconFolderWithErrorsUri);

            Uri iconDriveUri = new Uri("Graphics/drive.png", UriKind.RelativeOrAbsolute);
            _Icon_Drive = new BitmapImage(iconDriveUri);

            Uri iconNetworkShareUri = new Uri("Graphics/drive_network.png", UriKind.RelativeOrAbsolute);
            _Icon_NetworkShare = new BitmapImage(iconNetworkShareUri);
        }

        private String _DirFullPath;
        public String DirFullPath { get { return _DirFullPath; } }

        private DirTreeNode _ParentTreeNode;
        public DirTreeNode ParentTreeNode
        {
            get { return _ParentTreeNode; }
            // Any change here notifies every bound name through NotifyPropertyChanged_All, not
            // just ParentTreeNode.
            set { _ParentTreeNode = value; NotifyPropertyChanged_All(); }
        }

        private ObservableCollection<DirTreeNode> _ChildTreeNodes;
        public ObservableCollection<DirTreeNode> ChildTreeNodes 
        {
            get { return _ChildTreeNodes; }
            set { _ChildTreeNodes = value; NotifyPropertyChanged_All(); }
        }

        /// <summary>
        /// Sets the child's parent link before inserting it, so the child already points at this
        /// node when the collection change reaches the view.
        /// </summary>
        public void ChildTreeNodes_Add(DirTreeNode dirTreeNode)
        {
            dirTreeNode.ParentTreeNode = this;
            ChildTreeNodes.Add(dirTreeNode);
            this.NotifyPropertyChanged_All();
        }

        public void ChildTreeNodes_Remove(DirTreeNode dirTreeNode)
        {
            // Leaves the removed node's ParentTreeNode unchanged; only ChildTreeNodes_Add touches
            // parent links.
            ChildTreeNodes.Remove(dirTreeNode);
            this.NotifyPropertyChanged_All();
        }

        public void ChildTreeNodes_Clear()
        {
            ChildTreeNodes.Clear();
            this.NotifyPropertyChanged_All();
        }

        private ObservableCollection<Subtitle> _ChildSubtitleFiles;
        public ObservableCollection<Subtitle> ChildSubtitleFiles
        {
            get { return _ChildSubtitleFiles; }
            set { _ChildSubtitleFiles = value; NotifyPropertyChanged_All(); }
        }

        public void ChildSubtitleFiles_Add(Subtitle subtitle)
        {
            // The notification after the add matters because IconType and Icon change for a folder
            // when its subtitle count goes from 0 to 1.
            ChildSubtitleFiles.Add(subtitle);
            this.NotifyPropertyChanged_All();
        }

        public void ChildSubtitleFiles_Remove(Subtitle subtitle)
        {
            // Removing the last subtitle turns a folder's icon back to the plain folder, which the
            // Icon notification carries to the view.
            ChildSubtitleFiles.Remove(subtitle);
            this.NotifyPropertyChanged_All();
        }

        public void ChildSubtitleFiles_Clear()
        {
            ChildSubtitleFiles.Clear();
            this.NotifyPropertyChanged_All();
        }

        private DirectoryInfo _DirInfo = null;
        public DirectoryInfo DirInfo { get { return _DirInfo; } }

        private String _DirShortName;
        public String DirShortName
        {
            get
            {
                // Network share roots show their full path, e.g. \\server\share, instead of the
                // stored DirectoryInfo name.
                if (IsRootNetworkShare)
                {
                    return this.DirFullPath;
                }
                else
                {
                    return _DirShortName;
                }
            }
        }

        private Boolean _isRoot;
        public Boolean IsRoot
        {
            get { return _isRoot; }
        }

        private Boolean _isRootDrive;
        public Boolean IsRootDrive
        {
            get { return _isRootDrive; }
        }

        private Boolean _isRootNetworkShare;
        public Boolean IsRootNetworkShare
        {
            get { return _isRootNetworkShare; }
        }

        public DirTreeNodeIconType IconType
        {
            get
            {
                // Root checks come first, so a drive or share root keeps its drive icon even when
                // it holds subtitles; only non-root folders look at the subtitle count.
                if (IsRootNetworkShare)
                {
                    return DirTreeNodeIconType.NetworkShare;
                }
                else if (IsRootDrive)
                {
                    return DirTreeNodeIconType.Drive;
                }
                else
                {
                    if (ChildSubtitleFiles.Count > 0) 
                    { 
                        return DirTreeNodeIconType.FolderWithSubtitles;
                    }
                    else { return DirTreeNodeIconType.Folder; }
                }
            }
        }

        public BitmapImage Icon
        {
            get 
            { 
                // Maps the icon type to one of the shared images; any type not listed falls to the
                // empty-folder image.
                switch (this.IconType)
                {
                    case DirTreeNodeIconType.FolderWithSubtitles:
                        return _Icon_FolderWithSubtitles;
                    case DirTreeNodeIconType.FolderWithSubtitlesWithErrors:
                        return _Icon_FolderWithErrors;
                    case DirTreeNodeIconType.Drive:
                        return _Icon_Drive;
                    case DirTreeNodeIconType.NetworkShare:
                        return _Icon_NetworkShare;
                    default:
                        return _Icon_FolderEmpty;
                }
            }
        }

        /// <summary>
        /// parentTreeNode may be null for a root. Fields are assigned directly, bypassing the
        /// setters, so no notifications fire during construction.
        /// </summary>
        public DirTreeNode(String dirFullPath, DirTreeNode parentTreeNode)
        {
  
            this._DirFullPath = dirFullPath;
            this._ParentTreeNode = parentTreeNode;
            this._ChildTreeNodes = new ObservableCollection<DirTreeNode>();
            this._ChildSubtitleFiles = new ObservableCollection<Subtitle>();

            // DirectoryInfo only parses the path here; it does not require the directory to exist.
            this._DirInfo = new DirectoryInfo(dirFullPath);
            this._DirShortName = this._DirInfo.Name;
            // A path with no parent, such as C:\ or \\server\share, is treated as a root.
            if (this._DirInfo.Parent == null)
            {
                this._isRoot = true;
            }
            else
            {
                this._isRoot = false;
            }

            // A root whose full path starts with two backslashes is taken as a UNC share.
            if ((this._isRoot == true) && (this._DirInfo.FullName.StartsWith("\\\\", System.StringComparison.InvariantCultureIgnoreCase)))
            {
                this._isRootNetworkShare = true;
            }
            else
            {
                this._isRootNetworkShare = false;
            }

            // Every root that is not a share counts as a drive, so each node is exactly one of
            // share root, drive root or ordinary folder.
            if (this._isRoot == true && this._isRootNetworkShare == false)
            {
                this._isRootDrive = true;
            }
            else
            {
                this._isRootDrive = false;
            }
        }

        public override string ToString()
        {
            return DirFullPath;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged synchronously on the calling thread, once per call.
        /// </summary>
        public void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Also raises the names of the computed DirShortName, IconType and Icon, which have no
        /// setters and change only as a side effect of other changes.
        /// </summary>
        public void NotifyPropertyChanged_All()
        {
            NotifyPropertyChanged("ParentTreeNode");
            NotifyPropertyChanged("ChildTreeNodes");
            NotifyPropertyChanged("ChildSubtitleFiles");
            NotifyPropertyChanged("DirShortName");
            NotifyPropertyChanged("IconType");
            NotifyPropertyChanged("Icon");
            NotifyPropertyChanged("DirTreeNode");
        }
    }

    [ValueConversion(typeof(DirTreeNode), typeof(String))]
    public class DirTreeNodeIconConverter : IValueConverter
    {
        // the property should contain the icon image of the treenode as a bitmapimage (which is of type 'imagesource')... but we are converting the datasource to the path of a bitmapimage (string) .. for some reason this works).

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws if the binding source is not a DirTreeNode, and a null value fails
            // at the IconType read.
            DirTreeNode dirTreeNode = (DirTreeNode)value;
            // Uses the same precedence as IconType and the same image files as the static
            // constructor; any other type gets the plain folder path.
            if (dirTreeNode.IconType == DirTreeNodeIconType.NetworkShare)
            {
                return "Graphics\\drive_network.png";
            }
            else if (dirTreeNode.IconType == DirTreeNodeIconType.Drive)
            {
                return "Graphics\\drive.png";
            }
            else if (dirTreeNode.IconType == DirTreeNodeIconType.FolderWithSubtitles)
            {
                return "Graphics\\folder_page_white.png";
            }
            else
            {
                return "Graphics\\folder.png";
            }
        }

        // Converts the value object back to the binding source object.
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way only; writing back through this converter throws.
            throw new NotSupportedException();
        }
    }
}
