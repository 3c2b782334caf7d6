/*
 * Tests Subtitle's file jobs: parsing an SRT with its errors and facts taken from the file name,
 * reading with a chosen encoding, loading on a helper thread, saving, reloading, changing encoding
 * and line endings, and HTML export. Each test writes its input into a TempFolder. Every Subtitle
 * built directly here gets null as its master list, so these jobs are expected to work without
 * one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace SubHubWpf.Tests
{
    public class FileJobTests
    {
        [Fact]
        public void OpenReadsItemsErrorsAndFileFacts()
        {
            using (TempFolder folder = new TempFolder())
            {
                // A stray line comes before cue 1, and the cues are out of time order at 5 s, 1 s
                // and 10 s. The file is UTF-8 with a byte order mark and CRLF endings.
                string path = folder.Write("Film (1999).en.srt",
                    "stray line\r\n\r\n1\r\n00:00:05,000 --> 00:00:06,000\r\nLater\r\n\r\n" +
                    "2\r\n00:00:01,000 --> 00:00:02,000\r\nEarlier\r\n\r\n3\r\n00:00:10,000 --> 00:00:11,000\r\nLast\r\n",
                    new UTF8Encoding(true));
                Subtitle subtitle = new Subtitle(null, path);
                subtitle.Load();

                // Items keep file order, not time order. The stray text, with the blank line after
                // it, is kept as one parsing error.
                Assert.Equal(new[] { "Later", "Earlier", "Last" }, subtitle.SubtitleItems.Select(i => i.Text));
                Assert.Equal(new[] { "stray line\r\n\r\n" }, subtitle.SrtParsingErrors);
                Assert.Equal("en", subtitle.FilmLanguage);
                Assert.Equal(1999, subtitle.FilmYear);
                Assert.Equal(NewlineType.Windows, subtitle.FileNewlineType);
                // Encoding.UTF8 is compared by reference, so the encoding found on load is
                // expected to be that shared instance.
                Assert.Same(Encoding.UTF8, subtitle.FileEncoding);
                Assert.Equal(2, subtitle.OutOfOrderItemsCount);
            }
        }

        [Fact]
        public void OpenWithAlternateEncodingReadsTheRequestedEncoding()
        {
            using (TempFolder folder = new TempFolder())
            {
                // ISO-8859-1 stores é and à as single bytes that are not valid UTF-8. Passing
                // latin1 to the constructor must make Load decode with it, and FileEncoding must
                // keep that same instance.
                Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
                string path = folder.Write("a.srt", "1\n00:00:01,000 --> 00:00:02,000\nCafé déjà vu\n", latin1);
                Subtitle subtitle = new Subtitle(null, path, latin1);
                subtitle.Load();

                Assert.Equal("Café déjà vu", subtitle.SubtitleItems[0].Text);
                Assert.Same(latin1, subtitle.FileEncoding);
            }
        }

        [Fact]
        public void OpenAllInDirectoryLoadsEveryFileOnAHelperThread()
        {
            using (TempFolder folder = new TempFolder())
            {
                List<Subtitle> subtitles = new List<Subtitle>();
                foreach (string name in new[] { "a.srt", "b.srt" })
                {
                    // Each file's only cue text is its own name, so the last assertion shows that
                    // each Subtitle read its own file.
                    subtitles.Add(new Subtitle(null, folder.Write(name, "1\n00:00:01,000 --> 00:00:02,000\n" + name + "\n", Encoding.UTF8)));
                }
                BackgroundLoadHelperThread helper = new BackgroundLoadHelperThread(subtitles);
                int completed = 0;
                ManualResetEvent done = new ManualResetEvent(false);
                // The handler may run on another thread, so the count uses Interlocked and the
                // ManualResetEvent lets the test wait for it.
                helper.Completed += (sender, e) => { Interlocked.Increment(ref completed); done.Set(); };

                helper.Start();

                // Waits up to ten seconds. The count must then be exactly one, so Completed fires
                // once for the whole list, not once per file.
                Assert.True(done.WaitOne(10000));
                Assert.Equal(1, completed);
                Assert.Equal(new[] { "a.srt", "b.srt" }, subtitles.Select(s => s.SubtitleItems.Single().Text));
            }
        }

        [Fact]
        public void SaveWritesItemsInTimeOrderWithTheFileLineEndings()
        {
            using (TempFolder folder = new TempFolder())
            {
                Subtitle subtitle = folder.Load("a.srt", "1\n00:00:01,000 --> 00:00:02,000\nOne\n\n2\n00:00:03,000 --> 00:00:04,000\nTwo\n");
                SubtitleItem two = subtitle.SubtitleItems[1];
                two.Text = "Two\r\nlines";
                // Moving Two's start to 0.5 s puts it before One, so Save is expected to renumber
                // the cues and write Two first. Its CRLF text is written with the file's LF
                // endings.
                two.TimeCodeStart = TimeSpan.FromMilliseconds(500);

                subtitle.Save();

                Assert.Equal("1\n00:00:00,500 --> 00:00:04,000\nTwo\nlines\n\n2\n00:00:01,000 --> 00:00:02,000\nOne\n\n",
                    File.ReadAllText(subtitle.FileFullName));
                Assert.False(subtitle.IsModified);

                string copy = Path.Combine(folder.Path, "copy.srt");
                subtitle.Save(copy);
                Assert.Equal(File.ReadAllText(subtitle.FileFullName), File.ReadAllText(copy));
                // Saving to another path must leave no .new file beside the copy.
                Assert.False(File.Exists(copy + ".new"));

                // A path inside a folder that does not exist must fail with an
                // ApplicationException whose message starts with this text.
                ApplicationException error = Assert.Throws<ApplicationException>(() => subtitle.Save(Path.Combine(folder.Path, "missing", "b.srt")));
                Assert.StartsWith("Could not save the file", error.Message);
            }
        }

        [Fact]
        public void ReloadDropsUnsavedEdits()
        {
            using (TempFolder folder = new TempFolder())
            {
                Subtitle subtitle = folder.Load("a.srt", "1\n00:00:01,000 --> 00:00:02,000\nOne\n");
                subtitle.SubtitleItems[0].Text = "Edited";

                // Load also serves as reload: it rereads the file, drops the edit and clears
                // IsModified.
                subtitle.Load();

                Assert.Equal("One", subtitle.SubtitleItems.Single().Text);
                Assert.False(subtitle.IsModified);
            }
        }

        [Fact]
        public void ChangedEncodingAndLineEndingsAreWrittenOnSave()
        {
            using (TempFolder folder = new TempFolder())
            {
                Subtitle subtitle = folder.Load("a.srt", "1\n00:00:01,000 --> 00:00:02,000\nOne\nTwo\n");
                // Both changes count as saveable edits even though no item text changed.
                subtitle.FileEncoding = Encoding.Unicode;
                subtitle.FileNewlineType = NewlineType.Mac;
                Assert.True(subtitle.IsModifiedAndSaveable);

                subtitle.Save();

                byte[] bytes = File.ReadAllBytes(subtitle.FileFullName);
                // FF FE is the UTF-16 little-endian byte order mark. The text after it uses a bare
                // CR for every line break, including the blank line after the cue.
                Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes.Take(2));
                Assert.Equal("1\r00:00:01,000 --> 00:00:02,000\rOne\rTwo\r\r", Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2));
                Assert.Same(Encoding.Unicode, subtitle.FileEncoding);
                Assert.Equal(NewlineType.Mac, subtitle.FileNewlineType);
            }
        }

        [Fact]
        public void ExportAsHtmlPutsEachTimeOnARowAndSpansItemsAcrossRows()
        {
            using (TempFolder folder = new TempFolder())
            {
                Subtitle first = folder.Load("a.srt", "1\n00:00:01,000 --> 00:00:03,000\n<i>One</i>\n");
                Subtitle second = folder.Load("b.srt", "1\n00:00:01,000 --> 00:00:02,000\nUno\n\n2\n00:00:02,000 --> 00:00:03,000\nDos\n");
                string path = Path.Combine(folder.Path, "export.html");

                // Rows come from the distinct times across both files. Times of 1, 2 and 3 seconds
                // give three rows, and a cue spans its start row through its end row: One spans 3
                // rows, while Uno and Dos span 2 each. Cue markup is HTML-escaped.
                Subtitle.ExportToHtmlFile(new List<Subtitle> { first, second }, path);

                string html = File.ReadAllText(path);
                Assert.Equal(3, html.Split(new[] { "<tr>" }, StringSplitOptions.None).Length - 1);
                Assert.Contains("<td rowspan=\"3\">&lt;i&gt;One&lt;/i&gt;</td>", html);
                Assert.Contains("<td rowspan=\"2\">Uno</td>", html);
                Assert.Contains("<td rowspan=\"2\">Dos</td>", html);

                // A cue that ends before it starts is still expected to span one row.
                Subtitle backwards = folder.Load("c.srt", "1\n00:00:05,000 --> 00:00:04,000\nBack\n");
                Subtitle.ExportToHtmlFile(new List<Subtitle> { backwards }, path);
                Assert.Contains("<td rowspan=\"1\">Back</td>", File.ReadAllText(path));
            }
        }
    }
}
