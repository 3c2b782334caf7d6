/*
 * Converts between TimeSpan values and SRT time-code text for WPF bindings, and validates typed
 * time codes. Formatting goes through SubtitleItem.TimeCodeToSrtString. Parsing and validation
 * both use the regex in SrtParsedItem.SrtTimeCodeRegexFormat, with its named Hours, Minutes,
 * Seconds and Milliseconds groups.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;

namespace SubHubWpf
{
    [ValueConversion(typeof(TimeSpan), typeof(string))]
    public class SrtTimeCodeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan tc = (TimeSpan)value;

            return SubtitleItem.TimeCodeToSrtString(tc);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each named regex group is added to the result as a separate span. For example,
            // groups 01, 02, 03 and 456 add up to 1 hour, 2 minutes and 3.456 seconds.
            string s = value.ToString();

            TimeSpan tc = new TimeSpan();

            string pattern = SrtParsedItem.SrtTimeCodeRegexFormat;
            Match match = Regex.Match(s, pattern, RegexOptions.CultureInvariant);

            if (match.Success == true)
            {
                // Set when any of the four groups did not capture, so a partial match is never
                // turned into a time.
                bool groupMissing = false;

                Group H = match.Groups["Hours"];
                if (H.Success == true)
                {
                    tc = tc.Add(TimeSpan.FromHours(System.Convert.ToInt32(H.Value.Trim())));
                }
                else
                {
                    groupMissing = true;
                }

                Group M = match.Groups["Minutes"];
                if (M.Success == true)
                {
                    tc = tc.Add(TimeSpan.FromMinutes(System.Convert.ToInt32(M.Value.Trim())));
                }
                else
                {
                    groupMissing = true;
                }

                Group S = match.Groups["Seconds"];
                if (S.Success == true)
                {
                    tc = tc.Add(TimeSpan.FromSeconds(System.Convert.ToInt32(S.Value.Trim())));
                }
                else
                {
                    groupMissing = true;
                }

                Group m = match.Groups["Milliseconds"];
                if (m.Success == true)
                {
                    tc = tc.Add(TimeSpan.FromMilliseconds(System.Convert.ToInt32(m.Value.Trim())));
                }
                else
                {
                    groupMissing = true;
                }

                if (groupMissing == false)
                {
                    return tc;
                }
            }

            // On no match, or when a group is missing, the input is handed back unchanged instead
            // of a TimeSpan.
            return value;
        }
	}

    public class SrtTimeCodeValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string s = value.ToString();
            // A standard SRT time code such as 00:01:02,500 is exactly 12 characters long, so any
            // other length fails before the regex runs.
            if (s.Length != 12)
            {
                return new ValidationResult(false, "Value is not a valid Srt TimeCode.");
            }
            // The length check alone does not prove the layout, so the text must also match the
            // shared time-code pattern.
            if (Regex.IsMatch(s, SrtParsedItem.SrtTimeCodeRegexFormat) == false)
            {
                return new ValidationResult(false, "Value is not a valid Srt TimeCode.");
            }
            return new ValidationResult(true, null);
        }
    }
}
