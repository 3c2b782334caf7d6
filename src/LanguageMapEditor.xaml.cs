/*
 * Backs a dialog that edits a LanguageMap. The window binds its panel to a LanguageMapEditorParams
 * and fills the language combo box with every specific culture, sorted by display name. Save sets
 * DialogResult only when the params report IsValid, so an incomplete map leaves the dialog open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Globalization;

namespace SubHubWpf
{
    public partial class LanguageMapEditor : Window
    {
        LanguageMapEditorParams _DialogParams;

        public LanguageMapEditor(LanguageMapEditorParams dialogParams)
        {
            InitializeComponent();
            _DialogParams = dialogParams;
            // Bindings in the panel resolve against the params object, so its LangMap and IsValid
            // properties are what the XAML sees.
            LangMapEditorPanel.DataContext = dialogParams;

            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            List<CultureInfo> cultureList = new List<CultureInfo>(cultures);
            // Sorting by display name makes the list read alphabetically as the user sees it,
            // rather than by culture code.
            cultureList.Sort(CultureInfoComparisonByName);
            SubLangComboBox.ItemsSource = cultureList;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The map raises no change notices, so IsValid is checked here rather than bound.
            if (_DialogParams.IsValid)
            {
                DialogResult = true;
            }
        }

        public static int CultureInfoComparisonByName(CultureInfo o1, CultureInfo o2)
        {
            return o1.DisplayName.CompareTo(o2.DisplayName);
        }
    }

    public class LanguageMapEditorParams : INotifyPropertyChanged
    {
        private LanguageMap _LangMap;
        public LanguageMap LangMap
        {
            get
            {
                return _LangMap;
            }
            set
            {
                // Replacing the whole map raises change notices for both LangMap and IsValid,
                // since IsValid is derived from the map.
                _LangMap = value;
                NotifyPropertyChanged_All();
            }
        }

        public LanguageMapEditorParams(LanguageMap langMap)
        {
            this.LangMap = langMap;
        }

        public bool IsValid
        {
            get
            {
                // Only an exactly empty SubtitleLanguage or IetfTag fails here; any other value,
                // including whitespace, counts as filled in.
                if (_LangMap.SubtitleLanguage == string.Empty)
                {
                    return false;
                }

                if (_LangMap.IetfTag == string.Empty)
                {
                    return false;
                }

                return true;
            }
        }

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
            NotifyPropertyChanged("LangMap");
            NotifyPropertyChanged("IsValid");
        }
    }
}
