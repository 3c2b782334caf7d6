/*
 * A WPF About window that shows application details and opens several outside web pages. The
 * constructor creates a Visual Basic ApplicationBase and makes it the data context of the AppInfo
 * element, so the XAML bindings there read from it. Each click handler passes one fixed web
 * address to Process.Start.
 */
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;

namespace SubHubWpf
{
     /// <summary>
     /// Interaction logic for AboutBox.xaml
     /// </summary>
     public partial class AboutBox : Window
     {
          private Microsoft.VisualBasic.ApplicationServices.ApplicationBase _Assembly;

          public AboutBox()
          {
               this.InitializeComponent();

               // This runs after InitializeComponent so that AppInfo already exists when its
               // DataContext is assigned just below.
               _Assembly = new Microsoft.VisualBasic.ApplicationServices.ApplicationBase();

               AppInfo.DataContext = _Assembly;
          }

          /// <summary>
          /// All six handlers differ only in the address they pass, and none catches errors, so an
          /// exception from Process.Start leaves the click handler.
          /// </summary>
          private void Hyperlink_Click_SubHubHome(object sender, RoutedEventArgs e)
          {
               System.Diagnostics.Process.Start("http://sourceforge.net/projects/subhub/");
          }
          
          private void Hyperlink_Click_SubHubAtDoom9(object sender, RoutedEventArgs e)
          {
               System.Diagnostics.Process.Start("http://forum.doom9.org/showthread.php?t=138110");
          }

          private void Hyperlink_Click_Famfamfam(object sender, RoutedEventArgs e)
          {
               System.Diagnostics.Process.Start("http://www.famfamfam.com");
          }

          private void Hyperlink_Click_Mathertel(object sender, RoutedEventArgs e)
          {
               System.Diagnostics.Process.Start("http://www.webcontrols.example");
          }

          private void Hyperlink_Click_SubLib(object sender, RoutedEventArgs e)
          {
               System.Diagnostics.Process.Start("http://sublib.sourceforge.net");
          }

          private void Hyperlink_Click_AhaSoft(object sender, RoutedEventArgs e)
          {
               System.Diagnostics.Process.Start("http://www.aha-soft.com");
          }
     }
}
