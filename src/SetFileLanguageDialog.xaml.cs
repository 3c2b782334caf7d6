/*
 * A language picker dialog that binds the caller's parameters to its dock panel and fills the
 * combo box from the given list. The Save button sets DialogResult to true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;


namespace SubHubWpf
{
     /// <summary>
     /// Interaction logic for SetFileLanguageDialog.xaml
     /// </summary>
     public partial class SetFileLanguageDialog : Window
     {
          public SetFileLanguageDialog(SetFileLanguageDialogParams theDialogParams, List<string> languageList)
          {
               InitializeComponent();

               SetFileLanguageDockPanel.DataContext = theDialogParams;
               // The combo box takes the list as it is. Because List<string> raises no change
               // events, later edits to the list do not show up in the combo box.
               LanguageComboBox.ItemsSource = languageList;
          }

          private void Window_Loaded(object sender, RoutedEventArgs e)
          {
          }

          private void SaveButton_Click(object sender, RoutedEventArgs e)
          {
               DialogResult = true;
          }
     }
}
