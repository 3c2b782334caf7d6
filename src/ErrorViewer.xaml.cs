/*
 * Window that lists the given error strings and uses the path as its title.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SubHubWpf.Support;

namespace SubHubWpf
{
    /// <summary>
    /// Interaction logic for ErrorViewer.xaml
    /// </summary>
    public partial class ErrorViewer : Window
    {
        public ErrorViewer(string path, List<string> errorList)
        {
            InitializeComponent();
            this.Title = path;
            // A plain List raises no change notifications, so items added to it after this
            // assignment do not appear in the view.
            ErrorListView.ItemsSource = errorList;
        }
    }
}
