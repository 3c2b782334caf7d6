/*
 * Pairs a subtitle language name with an IETF tag. The constructor assigns through the properties,
 * and ToString joins the two fields, so "English" with "en" reads "English (en)".
 */
namespace SubHubWpf
{
    public class LanguageMap
    {
        private string _SubtitleLanguage;
        private string _IetfTag;

        public string SubtitleLanguage
        {
            get { return _SubtitleLanguage; }
            set { _SubtitleLanguage = value; }
        }

        public string IetfTag
        {
            get { return _IetfTag; }
            set { _IetfTag = value; }
        }

        public LanguageMap(string name, string ietfTag)
        {
            SubtitleLanguage = name;
            IetfTag = ietfTag;
        }

        public override string ToString()
        {
            return SubtitleLanguage + " (" + IetfTag + ")";
        }
    }
}
