/*
 * Inspects text and paths. DetermineTextFileEncoding reads only the first four bytes of a file and
 * maps a byte order mark to an Encoding, returning null when none matches.
 * DetermineTextNewlineType counts each line break style in a string and reports the single style
 * used, Mixed or Unknown. GetParentDirFromFileFullName calls GetFileShortNameFromFileFullName to
 * learn how much of the path to cut off.
 */
using System;
using System.Text;
using System.IO;

namespace SubHubWpf.Support
{
    static class FileHelper
    {
        public static Encoding DetermineTextFileEncoding(string path)
        {
            Encoding detectedEncoding = null;

            // The file is opened read-only and still lets other readers share it. It is closed at
            // the end of the method, so the caller gets back only the Encoding.
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (fileStream.CanSeek)
            {
                byte[] bom = new byte[4]; // read 4 bytes for detection
                // Slots that a file shorter than four bytes does not fill stay zero, so a two-byte
                // file holding FF FE matches the UTF-32 little-endian mark rather than UTF-16.
                fileStream.Read(bom, 0, 4);
                // Only the five recognised marks pass this test. Any other start, including a file
                // with no mark, leaves detectedEncoding null.
                if (
                ((bom[0] == 0xEF) && (bom[1] == 0xBB) && (bom[2] == 0xBF)) ||
                ((bom[0] == 0xFF) && (bom[1] == 0xFE)) ||
                ((bom[0] == 0xFE) && (bom[1] == 0xFF)) ||
                ((bom[0] == 0xFF) && (bom[1] == 0xFE) && (bom[2] == 0) && (bom[3] == 0)) ||
                ((bom[0] == 0) && (bom[1] == 0) && (bom[2] == 0xFE) && (bom[3] == 0xFF))
                )
                {
                    if (bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
                    {
                        detectedEncoding = Encoding.UTF8;
                    }
                    else
                    {
                        // FF FE also begins the UTF-32 little-endian mark FF FE 00 00, so that
                        // case is excluded here and handled by the later branch.
                        if (bom[0] == 0xFF && bom[1] == 0xFE && !(bom[2] == 0 && bom[3] == 0))
                        {
                            detectedEncoding = Encoding.Unicode;//UTF-16LE
                        }
                        else
                        {
                            if (bom[0] == 0xFE && bom[1] == 0xFF)
                            {
                                detectedEncoding = Encoding.BigEndianUnicode;//UTF-16BE
                            }
                            else
                            {
                                // maybe it's encoded to UTF-32.
                                if (bom[0] == 0xFF && bom[1] == 0xFE && bom[2] == 0 && bom[3] == 0)
                                {
                                    detectedEncoding = Encoding.UTF32;
                                }
                                else
                                {
                                    // may be it's big endian-bom
                                    if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xFE && bom[3] == 0xFF)
                                    {
                                        // The arguments request big-endian byte order and a byte
                                        // order mark.
                                        detectedEncoding = new UTF32Encoding(true, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            fileStream.Close();
            return detectedEncoding;
        }
        #region NewlineType

        public static NewlineType DetermineTextNewlineType(string text)
        {
            if (text == null)
            {
                return NewlineType.Unknown;
            }
            String[] windowsSplitString = new String[] { "\r\n" };
            String[] linuxSplitString = new String[] { "\n" };
            String[] macSplitString = new String[] { "\r" };
            int windowsMatches = 0;
            int linuxMatches = 0;
            int macMatches = 0;

            // Splitting on a separator yields one more piece than there are separators, so Length
            // - 1 is the count. "a\r\nb\r\n" gives three pieces and two matches.
            string[] windowsArray = text.Split(windowsSplitString, StringSplitOptions.None);
            windowsMatches = windowsArray.Length - 1;

            // Windows pairs are removed before counting, or each "\r\n" would also be counted as
            // one "\n" and one "\r". For "a\r\nb\nc" this leaves "ab\nc", which gives one Windows
            // match and one Linux match, so the result is Mixed.
            text = text.Replace("\r\n", String.Empty);
            string[] linuxArray = text.Split(linuxSplitString, StringSplitOptions.None);
            linuxMatches = linuxArray.Length - 1;

            string[] macArray = text.Split(macSplitString, StringSplitOptions.None);
            macMatches = macArray.Length - 1;

            // Text with no line break, including an empty string, is Unknown. A single style alone
            // gives Windows, Linux or Mac, and any combination gives Mixed.
            if (windowsMatches == 0 && linuxMatches == 0 && macMatches == 0)
            {
                return NewlineType.Unknown;
            }
            else
            {
                if (windowsMatches > 0 && linuxMatches == 0 && macMatches == 0)
                {
                    return NewlineType.Windows;
                }
                else
                {
                    if (windowsMatches == 0 && linuxMatches > 0 && macMatches == 0)
                    {
                        return NewlineType.Linux;
                    }
                    else
                    {
                        if (windowsMatches == 0 && linuxMatches == 0 && macMatches > 0)
                        {
                            return NewlineType.Mac;
                        }
                        else
                        {
                            return NewlineType.Mixed;
                        }
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Returns the last non-empty segment between volume or directory separators, so a trailing
        /// separator is skipped; "C:\\a\\b\\" gives "b".
        /// </summary>
        public static string GetFileShortNameFromFileFullName(string fileFullName)
        {
            string fileShortName = string.Empty;
            char[] separators = new char[] { Path.VolumeSeparatorChar, Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // RemoveEmptyEntries drops the empty pieces left by doubled or trailing separators.
            // The volume separator (':' on Windows) also splits, so "C:" alone gives "C".
            string[] fullArray = fileFullName.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            // Empty input, or input made only of separators, gives no pieces and therefore an
            // empty name.
            if (fullArray.Length > 0)
            {
                fileShortName = fullArray[fullArray.Length - 1];
            }
            else
            {
                fileShortName = String.Empty;
            }
            return fileShortName;
        }

        /// <summary>
        /// Trims trailing separators, removes the short name from the end and then trims the
        /// separators before it; "C:\\a\\b\\" gives "C:\\a".
        /// </summary>
        public static string GetParentDirFromFileFullName(string fileFullName)
        {
            string parentDir = string.Empty;
            string fileShortName = GetFileShortNameFromFileFullName(fileFullName);
            char[] trimCharacters = new char[] { Path.VolumeSeparatorChar, Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            parentDir = fileFullName.TrimEnd(trimCharacters);
            // Cutting by length works because the short name is the last segment of the trimmed
            // string. "C:\\file.txt" leaves "C:\\", and the next trim also strips ':', which gives
            // "C".
            parentDir = parentDir.Substring(0, parentDir.Length - fileShortName.Length);
            parentDir = parentDir.TrimEnd(trimCharacters);
            return parentDir;
        }
    }
}
