/*
 * A dialog where the user picks which parts of one subtitle item to revert: its start time, its
 * end time, its text, or any mix of these. The caller builds a RevertItemDialogParams and passes
 * it in, and the dialog binds its grid to that same instance. The caller then reads the three
 * flags after ShowDialog returns true. The Revert button sets DialogResult to true, and IsValid
 * reports whether at least one flag is set.
 */
using System.ComponentModel;
using System.Windows;


namespace SubHubWpf
{
     #region RevertItemDialog class

     /// <summary>
     /// Interaction logic for RevertItemDialog.xaml
     /// </summary>
     public partial class RevertItemDialog : Window
     {
          private RevertItemDialogParams _DialogParams;

          public RevertItemDialog(RevertItemDialogParams theDialogParams)
          {
               this.InitializeComponent();

               this._DialogParams = theDialogParams;
               // Bindings under RevertItemGrid read and write the caller's own instance, so the
               // choices made here are visible to the caller.
               this.RevertItemGrid.DataContext = theDialogParams;
          }

          private void Window_Loaded(object sender, RoutedEventArgs e)
          {
          }

          /// <summary>
          /// Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
          /// return true. Any other way of closing gives false.
          /// </summary>
          private void RevertButton_Click(object sender, RoutedEventArgs e)
          {
               this.DialogResult = true;
          }
     }

     #endregion RevertItemDialog class


     #region DialogParams class

     public class RevertItemDialogParams : INotifyPropertyChanged
     {
          private bool _RevertTimeStart;
          public bool RevertTimeStart
          {
               get
               {
                    return this._RevertTimeStart;
               }
               set
               {
                    this._RevertTimeStart = value;
                    NotifyPropertyChanged_All();
               }
          }

          private bool _RevertTimeEnd;
          public bool RevertTimeEnd
          {
               get
               {
                    return this._RevertTimeEnd;
               }
               set
               {
                    this._RevertTimeEnd = value;
                    NotifyPropertyChanged_All();
               }
          }

          private bool _RevertText;
          public bool RevertText
          {
               get
               {
                    return this._RevertText;
               }
               set
               {
                    this._RevertText = value;
                    NotifyPropertyChanged_All();
               }
          }

          private SubtitleItem _Item;
          public SubtitleItem Item
          {
               get
               {
                    return this._Item;
               }
               set
               {
                    this._Item = value;
                    NotifyPropertyChanged_All();
               }
          }

          /// <summary>
          /// All three flags start false, so IsValid starts false.
          /// </summary>
          public RevertItemDialogParams(SubtitleItem item)
          {
               this.RevertTimeStart = false;
               this.RevertTimeEnd = false;
               this.RevertText = false;
               this.Item = item;
          }

          /// <summary>
          /// This is true when any flag is set. For example, only RevertText set gives true, and
          /// all three cleared gives false.
          /// </summary>
          public bool IsValid
          {
               get
               {
                    if (!this.RevertTimeStart && !this.RevertTimeEnd && !this.RevertText)
                         return false;

                    return true;
               }
          }

          #region INotifyPropertyChanged interface

          public event PropertyChangedEventHandler PropertyChanged;

          public void NotifyPropertyChanged(string info)
          {
               if (PropertyChanged != null)
               {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
               }
          }

          /// <summary>
          /// Every setter raises all five names, IsValid included, so anything bound to IsValid
          /// updates after each checkbox toggle.
          /// </summary>
          public void NotifyPropertyChanged_All()
          {
               this.NotifyPropertyChanged("RevertTimeStart");
               this.NotifyPropertyChanged("RevertTimeEnd");
               this.NotifyPropertyChanged("RevertText");
               this.NotifyPropertyChanged("Item");
               this.NotifyPropertyChanged("IsValid");
          }

          #endregion INotifyPropertyChanged interface
     }

     #endregion DialogParams class
}
