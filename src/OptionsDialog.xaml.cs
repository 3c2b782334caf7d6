/*
 * Options window over the application Settings. Save persists the current values and sets
 * DialogResult to true, which closes a window opened with ShowDialog. Cancel reloads the last
 * saved values and discards unsaved edits, and Reset restores the defaults.
 */
using System.Windows;
using System.Windows.Controls;
using SubHubWpf.Properties;

namespace SubHubWpf
{
    /// <summary>
    /// Interaction logic for OptionsDialog.xaml
    /// </summary>
    public partial class OptionsDialog : Window
    {
        public OptionsDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.Save();
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.Reload();
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.Reset();
        }
        
    }
}
