using System.IO;
using System.Windows;

namespace SubHubWpf
{
    /// <summary>
    /// Interaction logic for SrtFileViewer.xaml
    /// </summary>
    public partial class SrtFileViewer : Window
    {
        /// <summary>
        /// The window title shows the file path, and the text box shows the file as it is on disk.
        /// </summary>
        public SrtFileViewer(string path)
        {
            InitializeComponent();
            this.Title = path;
            SrtFileText.Text = File.ReadAllText(path);
        }
    }
}
