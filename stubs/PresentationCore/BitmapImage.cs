// Stand-in for WPF's PresentationCore, which does not run under Mono. It lets the model classes
// (DirTreeNode and so MainWindowMasterList) load for the tests; on Windows the real assembly in the
// GAC is loaded instead. It holds only the constructor that DirTreeNode calls.
using System;

namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; private set; }
    }
}
