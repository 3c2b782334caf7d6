/*
 * Carries the language chosen for a file, starting as an empty string until one is assigned.
 */
using System;

namespace SubHubWpf
{
    public class SetFileLanguageDialogParams
    {
        private String _NewLanguage;
        public String NewLanguage { get { return _NewLanguage; } set { _NewLanguage = value;  } }

        public SetFileLanguageDialogParams()
        {
            NewLanguage = String.Empty;
        }
    }
}
