/*
 * Pairs a display label with a film language string. ToString returns the label, so a control that
 * shows items through ToString displays DisplayName instead of the type name.
 */
namespace SubHubWpf
{
    public class FilmLanguageNode
    {
        private string _DisplayName;
        private string _FilmLanguage;

        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value; }
        }

        public string FilmLanguage
        {
            get { return _FilmLanguage; }
            set { _FilmLanguage = value; }
        }

        public FilmLanguageNode(string displayName, string filmLanguage)
        {
            _DisplayName = displayName;
            _FilmLanguage = filmLanguage;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
