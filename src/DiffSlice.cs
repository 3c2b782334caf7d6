/*
 * Holds one piece of text paired with a DiffSliceType value. Both properties are plain read/write
 * wrappers over their fields with no checks, so a null text is stored as given.
 */
using System;

namespace SubHubWpf
{
    public class DiffSlice
    {
        private string _Text;
        private DiffSliceType _Type;

        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                _Text = value;
            }
        }

        public DiffSliceType Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }

        public DiffSlice(string text, DiffSliceType type)
        {
            Text = text;
            Type = type;
        }
    }
}
