/*
 * Pairs a display label with an integer film year. ToString returns only the label, so the text
 * shown through ToString comes from DisplayName and not from FilmYear.
 */
namespace SubHubWpf
{
    public class FilmYearNode
    {
        private string _DisplayName;
        private int _FilmYear;

        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value; }
        }

        public int FilmYear
        {
            get { return _FilmYear; }
            set { _FilmYear = value; }
        }

        public FilmYearNode(string displayName, int filmYear)
        {
            _DisplayName = displayName;
            _FilmYear = filmYear;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
