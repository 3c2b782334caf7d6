/*
 * Checks the rules applied while reading SRT files: the time code form, how a bad timing line is
 * reported, newline and byte order mark detection, and how list work is split among threads. The
 * file tests write text through TempFolder and load it. The range test calls the threading helper
 * directly through a small formatting helper.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace SubHubWpf.Tests
{
    public class LoadRuleTests
    {
        [Fact]
        public void TimeCodesMustHaveTheSrtForm()
        {
            // The value is 1 min + 2 s + 500 ms = 62500 ms; a dot instead of a comma before the
            // milliseconds is refused.
            Assert.Equal(62500, SubtitleItem.SrtStringToTimeCode("00:01:02,500").TotalMilliseconds);
            Assert.Throws<InvalidDataException>(() => SubtitleItem.SrtStringToTimeCode("00:01:02.500"));
        }

        [Fact]
        public void ATimingLineTheParserRefusesBecomesAnErrorAndItsItemIsLeftOut()
        {
            using (TempFolder folder = new TempFolder())
            {
                // The second item's start uses a dot, which the time code parser rejects.
                Subtitle subtitle = folder.Load("a.srt",
                    "1\n00:00:01,000 --> 00:00:02,000\nOne\n\n2\n00:00:03.000 --> 00:00:04,000\nTwo\n\n3\n00:00:05,000 --> 00:00:06,000\nThree\n");

                Assert.Equal(new[] { "Three" }, subtitle.SubtitleItems.Select(i => i.Text));
                // The error entry holds the raw text from the start of the file through the bad
                // block, so the good first item is dropped with it and only "Three" survives.
                Assert.Equal(new[] { "1\n00:00:01,000 --> 00:00:02,000\nOne\n\n2\n00:00:03.000 --> 00:00:04,000\nTwo\n\n" }, subtitle.SrtParsingErrors);
                Assert.Equal(SubtitleStatus.SrtFormatErrors, subtitle.Status);
                // Parsing errors set the SrtFormatErrors status and block saving.
                Assert.False(subtitle.IsSaveable);
            }
        }

        [Fact]
        public void MixedLineEndingsAreDetected()
        {
            using (TempFolder folder = new TempFolder())
            {
                // CRLF ends the first and last lines, but a bare LF follows the timing line.
                Subtitle subtitle = folder.Load("a.srt", "1\r\n00:00:01,000 --> 00:00:02,000\nOne\r\n");

                Assert.Equal(NewlineType.Mixed, subtitle.FileNewlineType);
            }
        }

        [Fact]
        public void ByteOrderMarksNameTheEncoding()
        {
            using (TempFolder folder = new TempFolder())
            {
                string text = "1\n00:00:01,000 --> 00:00:02,000\nÜber\n";
                // Big-endian UTF-16, little-endian UTF-32 and big-endian UTF-32, each written with
                // its byte order mark.
                Encoding[] encodings = { Encoding.BigEndianUnicode, Encoding.UTF32, new UTF32Encoding(true, true) };
                foreach (Encoding encoding in encodings)
                {
                    Subtitle subtitle = new Subtitle(null, folder.Write(encoding.WebName + ".srt", text, encoding));
                    subtitle.Load();

                    // The loaded encoding must equal the one written, so the mark alone has to
                    // tell the three apart.
                    Assert.Equal(encoding, subtitle.FileEncoding);
                    Assert.Equal("Über", subtitle.SubtitleItems.Single().Text);
                }
            }
        }

        [Fact]
        public void WorkRangesGiveEachItemToOneThread()
        {
            // Nine items over four threads give each thread 9 / 4 = 2 items, and the last thread
            // takes the remainder, 6 to 8; the ends are inclusive, zero-based indexes.
            Assert.Equal(new[] { "0-1", "2-3", "4-5", "6-8" }, Enumerable.Range(1, 4).Select(n => Range(9, 4, n)));
            // With two items and four threads, threads 3 and 4 get an empty range whose end is one
            // below its start.
            Assert.Equal(new[] { "0-0", "1-1", "2-1", "2-1" }, Enumerable.Range(1, 4).Select(n => Range(2, 4, n)));
            // An empty list gives 0 to -1, printed as "0--1".
            Assert.Equal("0--1", Range(0, 2, 2));
        }

        /// <summary>
        /// Formats a range as start-end so whole sets of ranges can be compared as strings;
        /// threadNumber counts from 1.
        /// </summary>
        private static string Range(int listSize, int threadCount, int threadNumber)
        {
            Support.ThreadingWorkRange range = Support.ThreadingHelper.CalculateWorkRange(listSize, threadCount, threadNumber);
            return range.Start + "-" + range.End;
        }
    }
}
