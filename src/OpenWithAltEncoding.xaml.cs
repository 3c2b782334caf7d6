using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using SubHubWpf.Support;


namespace SubHubWpf
{
     #region OpenWithAltEncoding class

     /// <summary>
     /// Interaction logic for OpenWithAltEncoding.xaml
     /// </summary>
     public partial class OpenWithAltEncoding : Window
     {
          private OpenWithAltEncodingDialogParams _DialogParams;

          /// <summary>
          /// The dialog binds its panel to the params object and edits it in place. The caller
          /// reads the chosen file and encoding from it after ShowDialog returns.
          /// </summary>
          public OpenWithAltEncoding(OpenWithAltEncodingDialogParams theDialogParams)
          {
               this.InitializeComponent();

               this._DialogParams = theDialogParams;
               this.OpenWithAltEncodingPanel.DataContext = theDialogParams;

               // Every encoding the system knows is offered, in the order the system lists them.
               List<EncodingChoice> encodings = new List<EncodingChoice>();
               foreach (EncodingInfo info in Encoding.GetEncodings())
               {
                    encodings.Add(new EncodingChoice(info));
               }
               this.EncodingComboBox.ItemsSource = encodings;
          }

          private void BrowseButton_Click(object sender, RoutedEventArgs e)
          {
               string filePath = DialogHelper.OpenSrtFileDialog(Properties.Settings.Default.LastOpenedFileDir);
               // A cancelled file dialog keeps the file chosen before.
               if (string.IsNullOrEmpty(filePath) == false)
               {
                    this._DialogParams.FilePath = filePath;
               }
          }

          private void OpenButton_Click(object sender, RoutedEventArgs e)
          {
               this.DialogResult = true;
          }
     }

     #endregion OpenWithAltEncoding class


     #region DialogParams class

     /// <summary>
     /// Holds the file to open and the encoding to read it with. IsValid is false until both are
     /// chosen.
     /// </summary>
     public class OpenWithAltEncodingDialogParams : INotifyPropertyChanged
     {
          private string _FilePath;
          public string FilePath
          {
               get
               {
                    return this._FilePath;
               }
               set
               {
                    this._FilePath = value;
                    NotifyPropertyChanged_All();
               }
          }

          private EncodingChoice _DesiredEncoding;
          public EncodingChoice DesiredEncoding
          {
               get
               {
                    return this._DesiredEncoding;
               }
               set
               {
                    this._DesiredEncoding = value;
                    NotifyPropertyChanged_All();
               }
          }

          public bool IsValid
          {
               get
               {
                    if (string.IsNullOrEmpty(this.FilePath) || this.DesiredEncoding == null)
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

          public void NotifyPropertyChanged_All()
          {
               this.NotifyPropertyChanged("FilePath");
               this.NotifyPropertyChanged("DesiredEncoding");
               this.NotifyPropertyChanged("IsValid");
          }

          #endregion INotifyPropertyChanged interface
     }

     /// <summary>
     /// One encoding the system knows, shown by its display name.
     /// </summary>
     public class EncodingChoice
     {
          private EncodingInfo _Info;

          public Encoding Encoding
          {
               get { return this._Info.GetEncoding(); }
          }

          public EncodingChoice(EncodingInfo info)
          {
               this._Info = info;
          }

          public override string ToString()
          {
               return this._Info.DisplayName;
          }
     }

     #endregion DialogParams class
}
