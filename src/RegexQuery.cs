/*
 * A regex search-and-replace query, a category node that groups such queries, and a converter that
 * picks an icon for each query. Each query keeps two copies of its settings: a committed copy,
 * which RunReplacement and RegexOptions use, and an Edit copy that an editor binds to.
 * LoadEditFields copies the committed values into the Edit copy, and AcceptEditFields copies them
 * back. Every property setter raises change notifications for all bindable names, so derived
 * values such as IsEditSaveable and Status refresh after any single change.
 * RegexQueryIconConverter turns a query's Status into a relative image path for display.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;


namespace SubHubWpf
{
     public class RegexQuery : INotifyPropertyChanged
     {
          #region Instance Fields and Properties

          /// <summary>
          /// Committed category. Its Edit counterpart holds the in-progress value until
          /// AcceptEditFields copies it here.
          /// </summary>
          private string _Category;
          public string Category
          {
               get
               {
                    return _Category;
               }
               set
               {
                    _Category = value;
                    // Every setter in this class raises the full set of names from
                    // NotifyPropertyChanged_All, not just its own name. Assigning an unchanged
                    // value still notifies.
                    NotifyPropertyChanged_All();
               }
          }

          /// <summary>
          /// The Edit fields stay null, or keep their initializer value, until LoadEditFields runs.
          /// IsEditSaveable reads these Edit fields, not the committed ones.
          /// </summary>
          private string _EditCategory;
          public string EditCategory
          {
               get
               {
                    return _EditCategory;
               }
               set
               {
                    _EditCategory = value;
                    NotifyPropertyChanged_All();
               }
          }

          private string _Name;
          public string Name
          {
               get
               {
                    return _Name;
               }
               set
               {
                    _Name = value;
                    NotifyPropertyChanged_All();
               }
          }

          private string _EditName;
          public string EditName
          {
               get
               {
                    return _EditName;
               }
               set
               {
                    _EditName = value;
                    NotifyPropertyChanged_All();
               }
          }

          /// <summary>
          /// This is the pattern that RunReplacement passes to Regex.Replace.
          /// </summary>
          private string _RegexQueryString;
          public string RegexQueryString
          {
               get
               {
                    return _RegexQueryString;
               }
               set
               {
                    _RegexQueryString = value;
                    NotifyPropertyChanged_All();
               }
          }

          private string _EditRegexQueryString;
          public string EditRegexQueryString
          {
               get
               {
                    return _EditRegexQueryString;
               }
               set
               {
                    _EditRegexQueryString = value;
                    NotifyPropertyChanged_All();
               }
          }

          /// <summary>
          /// Whether the RE runs on the text, on the text without formatting codes, or on both
          /// </summary>
          private RegexQueryScope _Scope = RegexQueryScope.Text;
          public RegexQueryScope Scope
          {
               get
               {
                    return _Scope;
               }
               set
               {
                    _Scope = value;
                    NotifyPropertyChanged_All();
               }
          }

          private RegexQueryScope _EditScope = RegexQueryScope.Text;
          public RegexQueryScope EditScope
          {
               get
               {
                    return _EditScope;
               }
               set
               {
                    _EditScope = value;
                    NotifyPropertyChanged_All();
               }
          }

          /// <summary>
          /// When this is set, the RegexOptions property adds RegexOptions.CultureInvariant. The
          /// flag affects only case-insensitive comparison.
          /// </summary>
          private bool _CultureInvariant = false;
          public bool CultureInvariant
          {
               get
               {
                    return _CultureInvariant;
               }
               set
               {
                    _CultureInvariant = value;
                    NotifyPropertyChanged_All();
               }
          }

          private bool _EditCultureInvariant = false;
          public bool EditCultureInvariant
          {
               get
               {
                    return _EditCultureInvariant;
               }
               set
               {
                    _EditCultureInvariant = value;
                    NotifyPropertyChanged_All();
               }
          }

          /// <summary>
          /// There is no initializer here, but a bool field defaults to false anyway, the same as
          /// the other flags.
          /// </summary>
          private bool _IgnoreCase;
          public bool IgnoreCase
          {
               get
               {
                    return _IgnoreCase;
               }
               set
               {
                    _IgnoreCase = value;
                    NotifyPropertyChanged_All();
               }
          }

          private bool _EditIgnoreCase = false;
          public bool EditIgnoreCase
          {
               get
               {
                    return _EditIgnoreCase;
               }
               set
               {
                    _EditIgnoreCase = value;
                    NotifyPropertyChanged_All();
               }
          }

          /// <summary>
          /// When this is set, RegexOptions adds Multiline, so ^ and $ match at each line break
          /// rather than only at the ends of the text.
          /// </summary>
          private bool _Multiline = false;
          public bool Multiline
          {
               get
               {
                    return _Multiline;
               }
               set
               {
                    _Multiline = value;
                    NotifyPropertyChanged_All();
               }
          }

          private bool _EditMultiline = false;
          public bool EditMultiline
          {
               get
               {
                    return _EditMultiline;
               }
               set
               {
                    _EditMultiline = value;
                    NotifyPropertyChanged_All();
               }
          }

          /// <summary>
          /// A null or empty value counts as "no replacement" for HasRegexReplacement and Status.
          /// </summary>
          private string _RegexReplacementString;
          public string RegexReplacementString
          {
               get
               {
                    return _RegexReplacementString;
               }
               set
               {
                    _RegexReplacementString = value;
                    NotifyPropertyChanged_All();
               }
          }

          private string _EditRegexReplacementString;
          public string EditRegexReplacementString
          {
               get
               {
                    return _EditRegexReplacementString;
               }
               set
               {
                    _EditRegexReplacementString = value;
                    NotifyPropertyChanged_All();
               }
          }

          /// <summary>
          /// BuiltIn has no Edit counterpart, and neither LoadEditFields nor AcceptEditFields
          /// copies it. Only the constructor or a direct assignment changes it.
          /// </summary>
          private bool _BuiltIn;
          public bool BuiltIn
          {
               get
               {
                    return _BuiltIn;
               }
               set
               {
                    _BuiltIn = value;
                    NotifyPropertyChanged_All();
               }
          }
     
          #endregion Instance Fields and Properties


          #region Constructor

          /// <summary>
          /// Each assignment goes through a setter, but no handler can be attached yet, so these
          /// notifications reach no one. The Edit fields keep their defaults until LoadEditFields
          /// is called.
          /// </summary>
          public RegexQuery(string category, string name, string regexQueryString, RegexQueryScope scope, bool cultureInvariant, bool ignoreCase, bool multiline, string regexReplacementString, bool builtIn)
          {
               this.Category = category;
               this.Name = name;
               this.RegexQueryString = regexQueryString;
               this.Scope = scope;
               this.CultureInvariant = cultureInvariant;
               this.IgnoreCase = ignoreCase;
               this.Multiline = multiline;
               this.RegexReplacementString = regexReplacementString;
               this.BuiltIn = builtIn;
          }

          #endregion Constructor


          /// <summary>
          /// Call this before showing an editor, so the Edit fields start from the committed
          /// values. Each of the eight assignments raises the whole notification set again.
          /// </summary>
          public void LoadEditFields()
          {
               this.EditCategory = this.Category;
               this.EditName = this.Name;
               this.EditRegexQueryString = this.RegexQueryString;
               this.EditScope = this.Scope;
               this.EditCultureInvariant = this.CultureInvariant;
               this.EditIgnoreCase = this.IgnoreCase;
               this.EditMultiline = this.Multiline;
               this.EditRegexReplacementString = this.RegexReplacementString;
          }

          /// <summary>
          /// This copies the Edit values back without consulting IsEditSaveable, so the caller
          /// checks that first. BuiltIn is left as it was.
          /// </summary>
          public void AcceptEditFields()
          {
               this.Category = this.EditCategory;
               this.Name = this.EditName;
               this.RegexQueryString = this.EditRegexQueryString;
               this.Scope = this.EditScope;
               this.CultureInvariant = this.EditCultureInvariant;
               this.IgnoreCase = this.EditIgnoreCase;
               this.Multiline = this.EditMultiline;
               this.RegexReplacementString = this.EditRegexReplacementString;
          }

          #region Properties

          /// <summary>
          /// The checks run from cheapest to most expensive. A built-in query is never saveable.
          /// The edited category, name and pattern must all be non-empty, and the pattern must
          /// parse. For example, a pattern of "a(" fails to parse, so the property returns false.
          /// </summary>
          public bool IsEditSaveable
          {
               get
               {
                    if (this.BuiltIn)
                         return false;

                    if (string.IsNullOrEmpty(EditCategory))
                         return false;

                    if (string.IsNullOrEmpty(this.EditName))
                         return false;

                    if (string.IsNullOrEmpty(this.EditRegexQueryString))
                         return false;

                    // Test to see if EditRegexQueryString will even compile to a Regex
                    try
                    {
                         // The pattern is built with no RegexOptions, and the edited replacement
                         // string is not checked, so only the syntax of the pattern decides the
                         // result. Any exception from constructing or matching is caught below and
                         // turns into false.
                         Regex checkregex = new Regex(this.EditRegexQueryString);

                         checkregex.IsMatch("Blah blah");
                    }
                    catch
                    {
                         return false;
                    }

                    return true;
               }
          }

          /// <summary>
          /// Right now this equals HasRegexReplacement. It does not parse substitution tokens such
          /// as $1.
          /// </summary>
          public bool IsRegexReplacementValid
          {
               get
               {
                    if (!this.HasRegexReplacement)
                         return false;

                    return true;
               }
          }

          /// <summary>
          /// This is the same as !string.IsNullOrEmpty(RegexReplacementString).
          /// </summary>
          public bool HasRegexReplacement
          {
               get
               {
                    if (this.RegexReplacementString == null)
                         return false;

                    if (this.RegexReplacementString.Length == 0)
                         return false;

                    return true;
               }
          }

          /// <summary>
          /// Each committed flag is OR-ed in, so for example CultureInvariant and IgnoreCase both
          /// true give CultureInvariant | IgnoreCase. Scope and the Edit flags do not affect the
          /// result.
          /// </summary>
          public RegexOptions RegexOptions
          {
               get
               {
                    RegexOptions retVal = RegexOptions.None;

                    if (this.CultureInvariant)
                         retVal |= RegexOptions.CultureInvariant;

                    if (this.IgnoreCase)
                         retVal |= RegexOptions.IgnoreCase;

                    if (this.Multiline)
                         retVal |= RegexOptions.Multiline;

                    return retVal;
               }
          }

          /// <summary>
          /// Replacement presence is tested before BuiltIn, so each of the four combinations maps
          /// to exactly one value. A user query with a replacement gives UserQueryReplacement, and
          /// a built-in one gives BuiltInQueryReplacement. Without a replacement, a user query
          /// gives UserQueryOnly and a built-in one gives BuiltInQueryOnly.
          /// </summary>
          public RegexQueryStatus Status
          {
               get
               {
                    if (this.HasRegexReplacement && !this.BuiltIn)
                         return RegexQueryStatus.UserQueryReplacement;

                    if (this.HasRegexReplacement)
                         return RegexQueryStatus.BuiltInQueryReplacement;

                    if (!this.BuiltIn)
                         return RegexQueryStatus.UserQueryOnly;

                    return RegexQueryStatus.BuiltInQueryOnly;
               }
          }

          #endregion Properties

          #region Public methods

          /// <summary>
          /// This overwrites theItem.Text with the result of the static Regex.Replace, using the
          /// committed pattern, replacement and options. An empty replacement deletes each match. A
          /// null text or a null replacement makes Regex.Replace throw ArgumentNullException.
          /// </summary>
          public void RunReplacement(SubtitleItem theItem)
          {
               theItem.Text = Regex.Replace(theItem.Text, this.RegexQueryString, this.RegexReplacementString, this.RegexOptions);
          }

          #endregion Public methods

          #region INotifyPropertyChanged interface

          public event PropertyChangedEventHandler PropertyChanged;

          /// <summary>
          /// The null check skips raising the event when nothing is subscribed. Handlers run on the
          /// calling thread.
          /// </summary>
          public void NotifyPropertyChanged(string info)
          {
               if (PropertyChanged != null)
               {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
               }
          }

          /// <summary>
          /// The raised names include IsEditSaveable and Status but not HasRegexReplacement or
          /// RegexOptions.
          /// </summary>
          public void NotifyPropertyChanged_All()
          {
               NotifyPropertyChanged("Category");
               NotifyPropertyChanged("Name");
               NotifyPropertyChanged("RegexQueryString");
               NotifyPropertyChanged("Scope");
               NotifyPropertyChanged("CultureInvariant");
               NotifyPropertyChanged("IgnoreCase");
               NotifyPropertyChanged("Multiline");
               NotifyPropertyChanged("RegexReplacementString");

               NotifyPropertyChanged("EditCategory");
               NotifyPropertyChanged("EditName");
               NotifyPropertyChanged("EditRegexQueryString");
               NotifyPropertyChanged("EditScope");
               NotifyPropertyChanged("EditCultureInvariant");
               NotifyPropertyChanged("EditIgnoreCase");
               NotifyPropertyChanged("EditMultiline");
               NotifyPropertyChanged("EditRegexReplacementString");

               NotifyPropertyChanged("BuiltIn");

               NotifyPropertyChanged("IsEditSaveable");
               NotifyPropertyChanged("Status");
          }

          #endregion INotifyPropertyChanged interface
     }

     #region RegexQueryTreeNode class

     /// <summary>
     /// A category heading that owns the queries listed under it. Assigning a new list raises
     /// notifications, while adds and removes inside the list are reported by ObservableCollection
     /// itself.
     /// </summary>
     public class RegexQueryTreeNode : INotifyPropertyChanged
     {
          #region Instance Fields and Properties

          private string _Category;
          public string Category
          {
               get
               {
                    return _Category;
               }
               set
               {
                    _Category = value;
                    NotifyPropertyChanged_All();
               }
          }

          private System.Collections.ObjectModel.ObservableCollection<RegexQuery> _RegexQueryList;
          public System.Collections.ObjectModel.ObservableCollection<RegexQuery> RegexQueryList
          {
               get
               {
                    return _RegexQueryList;
               }
               set
               {
                    _RegexQueryList = value;
                    NotifyPropertyChanged_All();
               }
          }

          #endregion Instance Fields and Properties

          #region Constructor

          /// <summary>
          /// The list starts empty rather than null, so callers can add to it straight away.
          /// </summary>
          public RegexQueryTreeNode(string category)
          {
               this.Category = category;
               this.RegexQueryList = new System.Collections.ObjectModel.ObservableCollection<RegexQuery>();
          }

          /// <summary>
          /// Without a data template, WPF displays ToString, so the node shows as its category
          /// name.
          /// </summary>
          public override string ToString()
          {
               return this.Category;
          }

          #endregion Constructor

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
               NotifyPropertyChanged("Category");
               NotifyPropertyChanged("RegexQueryList");
          }

          #endregion INotifyPropertyChanged interface
     }

     #endregion RegexQueryTreeNode class

     #region RegexQueryIconConverter class

     /// <summary>
     /// Convert casts its input straight to RegexQueryStatus, so a null or any other type throws.
     /// Any status other than the first three falls through to the last path, which covers
     /// UserQueryReplacement. The returned paths are relative.
     /// </summary>
     [ValueConversion(typeof(RegexQueryStatus), typeof(string))]
     public class RegexQueryIconConverter : IValueConverter
     {
          public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
          {
               RegexQueryStatus enumval = (RegexQueryStatus) value;

               if (enumval == RegexQueryStatus.BuiltInQueryOnly)
                    return @"Graphics\script.png";

               if (enumval == RegexQueryStatus.BuiltInQueryReplacement)
                    return @"Graphics\script_lightning.png";

               if (enumval == RegexQueryStatus.UserQueryOnly)
                    return @"Graphics\script_user.png";

               return @"Graphics\script_lightning_user.png";
          }

          /// <summary>
          /// The conversion is one-way only, so a two-way binding through this converter fails when
          /// it tries to write back.
          /// </summary>
          public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
          {
               throw new System.NotSupportedException();
          }
     }

     #endregion RegexQueryIconConverter class
}
