/*
 * Lets the user edit a RegexQuery in a window. The constructor prepares the query's edit fields,
 * makes the query the data context of the edit panel, and fills the category and scope combo
 * boxes. Save sets DialogResult to true, so a caller that opened the window as a dialog sees the
 * edit accepted.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace SubHubWpf
{
    /// <summary>
    /// Interaction logic for RegexQueryEditor.xaml
    /// </summary>
    public partial class RegexQueryEditor : Window
    {
        public RegexQueryEditor(RegexQuery regexQuery, List<String> categoryList)
        {
            InitializeComponent();
            // Runs before the DataContext is set, so the panel's bindings first read the query
            // after this call.
            regexQuery.LoadEditFields();
            this.EditRegexQueryDockPanel.DataContext = regexQuery;
            CategoryComboBox.ItemsSource = categoryList;

            List<RegexQueryScope> regexQueryScopes = new List<RegexQueryScope>();
            regexQueryScopes.Add(RegexQueryScope.Text);
            regexQueryScopes.Add(RegexQueryScope.TextWithoutCodes);
            regexQueryScopes.Add(RegexQueryScope.Both);
            ScopeComboBox.ItemsSource = regexQueryScopes;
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
