/*
 * A dialog whose Save button sets DialogResult to true, which closes it and makes ShowDialog
 * return true.
 */
using System.Windows;


namespace SubHubWpf.Windows
{
     /// <summary>
     /// Interaction logic for AdjustTimeDialog.xaml
     /// </summary>
     public partial class AdjustTimeDialog : Window
     {
          public AdjustTimeDialog()
          {
               this.InitializeComponent();
          }

          private void SaveButton_Click(object sender, RoutedEventArgs e)
          {
               this.DialogResult = true;
          }
     }
}
