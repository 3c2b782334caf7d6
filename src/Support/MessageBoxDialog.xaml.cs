/*
 * A confirmation dialog opened through static Show overloads. Each overload passes null for the
 * arguments it omits, and ShowLogic builds the window, shows it modally and turns the result into
 * a bool. Only a click on the accept button produces true.
 */
using System.Windows;


namespace SubHubWpf.Support
{
     /// <summary>
     /// Interaction logic for MessageBoxDialog.xaml
     /// </summary>
     public partial class ConfirmDialogBox : Window
     {
          public ConfirmDialogBox(Window owner, string text, string title, string acceptButton, string cancelButton)
          {
               InitializeComponent();

               // This check runs after InitializeComponent, so a null or empty text throws
               // ArgumentException before the window is ever shown.
               if (string.IsNullOrEmpty(text))
               {
                    throw new System.ArgumentException("Text property cannot be null or empty.");
               }

               MessageText.Text = text;

               // A null title becomes an empty one, and a null or empty button label falls back to
               // "OK" or "Cancel".
               Title = title == null ? string.Empty : title;
               AcceptButton.Content = string.IsNullOrEmpty(acceptButton) ? "OK" : acceptButton;
               CancelButton.Content = string.IsNullOrEmpty(cancelButton) ? "Cancel" : cancelButton;

               Owner = owner;
          }

          private void AcceptButton_Click(object sender, RoutedEventArgs e)
          {
               this.DialogResult = true;
          }

          /// <summary>
          /// This leaves DialogResult unset, so ShowLogic returns false however the window then
          /// closes.
          /// </summary>
          private void CancelButton_Click(object sender, RoutedEventArgs e)
          {
          }

          public static bool Show(Window owner, string text)
          {
               return ShowLogic(owner, text, null, null, null);
          }

          public static bool Show(Window owner, string text, string title)
          {
               return ShowLogic(owner, text, title, null, null);
          }

          public static bool Show(Window owner, string text, string title, string acceptButton)
          {
               return ShowLogic(owner, text, title, acceptButton, null);
          }

          public static bool Show(Window owner, string text, string title, string acceptButton, string cancelButton)
          {
               return ShowLogic(owner, text, title, acceptButton, cancelButton);
          }

          static bool ShowLogic(Window owner, string text, string title, string acceptButton, string cancelButton)
          {
               ConfirmDialogBox box = new ConfirmDialogBox(owner, text, title, acceptButton, cancelButton);

               bool? result = box.ShowDialog();

               // ShowDialog returns a bool?. A result of false or null both lead to false, and
               // only an exact true, set by AcceptButton_Click, returns true.
               if(result != true || result == null)
               {
                    return false;
               }

               return true;
          }
     }
}
