/*
 * SRT files are written into a TempFolder scoped by a using block, and each Subtitle is built
 * either through the master list's UserLoadSubtitle or through the Subtitle constructor and Load.
 * The test then sets a query with SetQuery, sometimes after SetActiveFilter. Found runs
 * PerformQuery and reads the short file names from SubtitleQueryResultsList, and the tests compare
 * those names, the lookup table and the language and year lists against expected values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace SubHubWpf.Tests
{
    /// <summary>
    /// The browser, filter, rename and close jobs, through MainWindowMasterList in the order that
    /// MainWindow's handlers call it.
    /// </summary>
    public class BrowserJobTests
    {
        /// <summary>
        /// Builds a minimal SRT body with one cue per text. Cue i gets number i + 1 and runs from
        /// second 2i + 1 to 2i + 2, with LF line endings and a blank line after each cue. For
        /// Srt("A", "B") that gives cue 1 from 00:00:01,000 to 00:00:02,000 with text A, then cue 2
        /// from 00:00:03,000 to 00:00:04,000 with text B. Seconds are not carried into minutes, so
        /// keep to at most 29 texts to keep every second field at 59 or below. An empty text gives
        /// a cue with a blank text line.
        /// </summary>
        private static string Srt(params string[] texts)
        {
            StringBuilder srt = new StringBuilder();
            for (int i = 0; i < texts.Length; i++)
            {
                srt.AppendFormat("{0}\n00:00:{1:00},000 --> 00:00:{2:00},000\n{3}\n\n", i + 1, 2 * i + 1, 2 * i + 2, texts[i]);
            }
            return srt.ToString();
        }

        /// <summary>
        /// PerformQuery runs on every call, so the results always reflect the last SetQuery or
        /// SetActiveFilter. The names come out in the result list's own order, which is why tests
        /// expecting two names sort them first.
        /// </summary>
        private static string[] Found(MainWindowMasterList master)
        {
            master.PerformQuery();
            return master.SubtitleQueryResultsList.Select(s => s.FileShortName).ToArray();
        }

        [Fact]
        public void OpenAllInDirectoryFillsTheTreeAndTheLanguageAndYearLists()
        {
            using (TempFolder folder = new TempFolder())
            {
                // The empty folder holds no .srt file, so the test also shows that a directory
                // without subtitles still gets a tree node.
                Directory.CreateDirectory(Path.Combine(folder.Path, "sub"));
                string empty = Directory.CreateDirectory(Path.Combine(folder.Path, "empty")).FullName;
                // The names put a year in parentheses and a language before the extension; the
                // year and language assertions below expect 2001 and fr, then 1999 and en.
                folder.Write("Top (2001).fr.srt", Srt("Haut"), Encoding.UTF8);
                folder.Write(Path.Combine("sub", "Film (1999).en.srt"), Srt("Low"), Encoding.UTF8);
                MainWindowMasterList master = new MainWindowMasterList();
                List<Subtitle> subtitles = new List<Subtitle>();
                foreach (string path in Directory.GetFiles(folder.Path, "*.srt", SearchOption.AllDirectories))
                {
                    Subtitle subtitle = new Subtitle(master, path);
                    subtitle.Load();
                    subtitles.Add(subtitle);
                }

                // GetDirectories lists only the subfolders, yet the next line expects a node for
                // folder.Path itself as their parent.
                master.LoadDirectoryListIntoTree(Directory.GetDirectories(folder.Path, "*", SearchOption.AllDirectories).ToList());
                master.LoadSubtitleListIntoTree(subtitles);

                DirTreeNode root = master.GetTreeNodeForDirPathOrNull(folder.Path);
                Assert.Same(root, master.GetTreeNodeForDirPathOrNull(empty).ParentTreeNode);
                Assert.Equal(new[] { "empty", "sub" }, root.ChildTreeNodes.Select(n => n.DirShortName).OrderBy(n => n));
                // The second argument widens the query from the node's own files (false) to its
                // whole subtree (true). False finds only Top in the root; true adds Film from sub.
                master.SetQuery(root, false);
                Assert.Equal(new[] { "Top (2001).fr.srt" }, Found(master));
                master.SetQuery(root, true);
                Assert.Equal(new[] { "Film (1999).en.srt", "Top (2001).fr.srt" }, Found(master).OrderBy(n => n));
                // Both lists are expected to start with Unknown and then list the values in
                // ascending order, so index 1 below is en and index 2 is 2001.
                Assert.Equal(new[] { "Unknown", "en", "fr" }, master.FilmLanguageList.Select(n => n.DisplayName));
                Assert.Equal(new[] { "Unknown", "1999", "2001" }, master.FilmYearList.Select(n => n.DisplayName));
                master.SetQuery(master.FilmLanguageList[1]);
                Assert.Equal(new[] { "Film (1999).en.srt" }, Found(master));
                master.SetQuery(master.FilmYearList[2]);
                Assert.Equal(new[] { "Top (2001).fr.srt" }, Found(master));
            }
        }

        [Fact]
        public void PresetQueriesListTheMatchingFileAndShowOnlyTheMatchingItem()
        {
            using (TempFolder folder = new TempFolder())
            {
                MainWindowMasterList master = new MainWindowMasterList();
                // UTF32Encoding(true, true) is big-endian with a byte order mark. Only this file
                // of the three is expected to match the Utf32be file query.
                master.UserLoadSubtitle(folder.Write("be32.srt", Srt("Plain"), new UTF32Encoding(true, true)));
                master.UserLoadSubtitle(folder.Write("be16.srt", Srt("Plain"), Encoding.BigEndianUnicode));
                // Cue 1 is plain, and cues 2 to 5 each trip exactly one item query, in the same
                // order as the array below. So query i matches SubtitleItems[i + 1]: the empty
                // line, the font color, the position tag and the double space.
                Subtitle formats = master.UserLoadSubtitle(folder.Write("formats.srt",
                    Srt("Plain", "", "<font color=\"#ff0000\">Red</font>", "{\\an8}Top", "Two  spaces"), Encoding.UTF8));

                master.SetQuery(PresetFileQueryType.FileEncoding_Utf32be);
                Assert.Equal(new[] { "be32.srt" }, Found(master));

                PresetItemQueryType[] queries = { PresetItemQueryType.Lines_Empty, PresetItemQueryType.Format_ContainsColor, PresetItemQueryType.Format_ContainsPositioning, PresetItemQueryType.Format_ContainsExtraWhitespace };
                for (int i = 0; i < queries.Length; i++)
                {
                    master.SetQuery(queries[i]);
                    Assert.Equal(new[] { "formats.srt" }, Found(master));
                    // The item filter must keep only that one cue and drop the plain cue and the
                    // other formats.
                    Assert.Equal(new[] { formats.SubtitleItems[i + 1] }, master.FilterSubtitleItemList(formats));
                }
            }
        }

        [Fact]
        public void FilterSearchFindsFilesByNamePartItemTextOrRegex()
        {
            using (TempFolder folder = new TempFolder())
            {
                MainWindowMasterList master = new MainWindowMasterList();
                master.UserLoadSubtitle(folder.Write("alpha.srt", Srt("Hello world"), Encoding.UTF8));
                master.UserLoadSubtitle(folder.Write("beta.srt", Srt("Goodbye"), Encoding.UTF8));

                // Upper-case ALPH is expected to find alpha.srt, so the file-name filter ignores
                // case and matches a part of the name. SetActiveFilter is called after each change
                // to the filter fields and before SetQuery.
                master.FilterFileName = "ALPH";
                master.SetActiveFilter();
                master.SetQuery(PresetFileQueryType.Filter_FileName);
                Assert.Equal(new[] { "alpha.srt" }, Found(master));

                // The name filter is cleared so that it does not narrow the item-text search.
                master.FilterFileName = "";
                master.FilterItemText = "goodbye";
                master.SetActiveFilter();
                master.SetQuery(PresetItemQueryType.Filter_ItemText);
                Assert.Equal(new[] { "beta.srt" }, Found(master));

                // With regex on, ^Hel+o w matches Hello world but not Goodbye. The same pattern
                // taken as plain text would match neither file.
                master.FilterRegexEnabled = true;
                master.FilterItemText = "^Hel+o w";
                master.SetActiveFilter();
                master.SetQuery(PresetItemQueryType.Filter_ItemText);
                Assert.Equal(new[] { "alpha.srt" }, Found(master));
            }
        }

        [Fact]
        public void RenameMovesTheFileAndItsEntryAndRefusesALoadedPath()
        {
            using (TempFolder folder = new TempFolder())
            {
                MainWindowMasterList master = new MainWindowMasterList();
                string oldPath = folder.Write("a.en.srt", Srt("One"), Encoding.UTF8);
                string newPath = Path.Combine(folder.Path, "a.de.srt");
                Subtitle subtitle = master.UserLoadSubtitle(oldPath);

                // After the rename, the lookup must be keyed only by the new path, and the
                // language list must be rebuilt from the new name, with de in place of en.
                master.RenameSubtitle(subtitle, newPath);

                Assert.True(File.Exists(newPath));
                Assert.False(File.Exists(oldPath));
                Assert.Same(subtitle, master.SubtitleFileLookup[newPath]);
                Assert.False(master.SubtitleFileLookup.ContainsKey(oldPath));
                Assert.Equal(new[] { "Unknown", "de" }, master.FilmLanguageList.Select(n => n.DisplayName));

                // Renaming another file onto a path already loaded must throw, and must leave that
                // file on disk and its Subtitle under its old name.
                string otherPath = folder.Write("b.srt", Srt("Two"), Encoding.UTF8);
                Subtitle other = master.UserLoadSubtitle(otherPath);
                Assert.ThrowsAny<Exception>(() => master.RenameSubtitle(other, newPath));
                Assert.True(File.Exists(otherPath));
                Assert.Equal(otherPath, other.FileFullName);
            }
        }

        [Fact]
        public void CloseDropsTheFileAndCloseDirectoryDropsTheFolderTree()
        {
            using (TempFolder folder = new TempFolder())
            {
                string sub = Directory.CreateDirectory(Path.Combine(folder.Path, "sub")).FullName;
                MainWindowMasterList master = new MainWindowMasterList();
                Subtitle closed = master.UserLoadSubtitle(folder.Write("x.en.srt", Srt("One"), Encoding.UTF8));
                master.UserLoadSubtitle(folder.Write("z.srt", Srt("Two"), Encoding.UTF8));
                master.UserLoadSubtitle(folder.Write(Path.Combine("sub", "y.fr.srt"), Srt("Three"), Encoding.UTF8));

                // FillUniqueLists is called after RemoveSubtitle so the lists are rebuilt before
                // they are checked. x.en is gone and z has no language, so only fr from sub is
                // left besides Unknown.
                master.RemoveSubtitle(closed);
                master.FillUniqueLists();

                Assert.False(master.SubtitleFileLookup.ContainsKey(closed.FileFullName));
                Assert.Equal(new[] { "Unknown", "fr" }, master.FilmLanguageList.Select(n => n.DisplayName));

                DirTreeNode node = master.GetTreeNodeForDirPathOrNull(folder.Path);
                // Removing the root node with true is expected to drop every loaded subtitle under
                // it, those in sub included, and to unhook the node from its parent. The node's
                // ParentTreeNode is still readable afterwards.
                master.RemoveDirTreeNodeAndChildren(node, true);

                Assert.Empty(master.SubtitleFileLookup);
                Assert.Null(master.GetTreeNodeForDirPathOrNull(folder.Path));
                Assert.Null(master.GetTreeNodeForDirPathOrNull(sub));
                Assert.DoesNotContain(node, node.ParentTreeNode.ChildTreeNodes);
            }
        }
    }
}
