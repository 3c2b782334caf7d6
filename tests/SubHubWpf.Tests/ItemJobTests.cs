/*
 * Exercises edits to loaded subtitle items and to the file that holds them: text and timing
 * changes, inserts, deletes, merging repeats, shifting touching starts and regex replacements.
 * Each test loads an SRT string through TempFolder, changes items, then checks diff slices,
 * counters, modified flags and status. After an insert or a delete the tests call
 * CalculateItemsOrder before they read counts or item order. The last test needs no file and
 * checks only whether an edited query pattern may be saved.
 */
using System;
using System.Linq;
using Xunit;

namespace SubHubWpf.Tests
{
    public class ItemJobTests
    {
        /// <summary>
        /// Two items with a one-second gap between them, so neither touches nor overlaps the other;
        /// several tests start from this file.
        /// </summary>
        private const string TwoItems = "1\n00:00:01,000 --> 00:00:02,000\nOne\n\n2\n00:00:03,000 --> 00:00:04,000\nTwo\n";

        [Fact]
        public void EditingTextShowsUnchangedDeletedAndAddedSlices()
        {
            using (TempFolder folder = new TempFolder())
            {
                SubtitleItem item = folder.Load("a.srt", "1\n00:00:01,000 --> 00:00:02,000\nHello old world\n").SubtitleItems[0];

                item.Text = "Hello new world";

                // The changed word appears as a delete followed by an add, and the shared prefix
                // and suffix, spaces included, come out as unchanged slices.
                Assert.Equal(new[] { "NoChange:Hello ", "Delete:old", "Add:new", "NoChange: world" },
                    item.DiffSlices.Values.Select(s => s.Type + ":" + s.Text));

                // After the reset the current text counts as the original, so the item is no
                // longer modified and has no slices.
                item.ResetOriginalFields();

                Assert.False(item.IsModified);
                Assert.Empty(item.DiffSlices);
            }
        }

        [Fact]
        public void InsertAndDeleteAreCountedAndMarkTheFileModified()
        {
            using (TempFolder folder = new TempFolder())
            {
                Subtitle subtitle = folder.Load("a.srt", TwoItems);
                SubtitleItem one = subtitle.SubtitleItems[0];

                // The new item starts and ends one millisecond after the first item's end (2.001
                // s) and has empty text.
                subtitle.AddNewItem(one.TimeCodeEnd + TimeSpan.FromMilliseconds(1), one.TimeCodeEnd + TimeSpan.FromMilliseconds(1), string.Empty);
                subtitle.CalculateItemsOrder();

                Assert.Equal(3, subtitle.ItemCount);
                Assert.Equal(1, subtitle.AddedSubtitleItemsCount);
                Assert.True(subtitle.IsModified);
                Assert.Equal(SubtitleStatus.Modified, subtitle.Status);

                subtitle.DeleteItem(one);
                subtitle.CalculateItemsOrder();

                Assert.Equal(2, subtitle.ItemCount);
                Assert.Equal(1, subtitle.DeletedSubtitleItemsCount);
                // The expected order puts the new item, timed at 2.001 s, after "Two" at 3 s.
                Assert.Equal(new[] { "Two", "" }, subtitle.SubtitleItems.Select(i => i.Text));
            }
        }

        [Fact]
        public void RevertRestoresTheItemAsLoaded()
        {
            using (TempFolder folder = new TempFolder())
            {
                Subtitle subtitle = folder.Load("a.srt", TwoItems);
                SubtitleItem one = subtitle.SubtitleItems[0];
                one.Text = "Changed";
                one.TimeCodeStart = TimeSpan.FromMilliseconds(500);
                one.TimeCodeEnd = TimeSpan.FromSeconds(5);
                // A change to a single item is enough to move the file status to Modified.
                Assert.Equal(SubtitleStatus.Modified, subtitle.Status);

                // Each field has its own revert, and all three are needed before the item and the
                // file count as unmodified again.
                one.RevertText();
                one.RevertTimeCodeStart();
                one.RevertTimeCodeEnd();

                Assert.Equal("One", one.Text);
                Assert.Equal(TimeSpan.FromSeconds(1), one.TimeCodeStart);
                Assert.Equal(TimeSpan.FromSeconds(2), one.TimeCodeEnd);
                Assert.False(one.IsModified);
                Assert.False(subtitle.IsModified);
                Assert.Empty(one.DiffSlices);
            }
        }

        [Fact]
        public void MergeExactRepeatsJoinsTouchingItemsWithTheSameText()
        {
            using (TempFolder folder = new TempFolder())
            {
                // Items 1 and 2 share the text "Hi", and item 1 ends exactly when item 2 starts at
                // 2 s; item 3 touches item 2 but has different text, so it stays separate.
                Subtitle subtitle = folder.Load("a.srt", "1\n00:00:01,000 --> 00:00:02,000\nHi\n\n2\n00:00:02,000 --> 00:00:03,000\nHi\n\n3\n00:00:03,000 --> 00:00:04,000\nBye\n");

                subtitle.MergeExactRepeats();

                Assert.Equal(new[] { "Hi", "Bye" }, subtitle.SubtitleItems.Select(i => i.Text));
                // The merged item takes item 2's end of 3 s, and the absorbed item is counted as
                // one deletion.
                Assert.Equal(TimeSpan.FromSeconds(3), subtitle.SubtitleItems[0].TimeCodeEnd);
                Assert.Equal(1, subtitle.DeletedSubtitleItemsCount);
            }
        }

        [Fact]
        public void AdjustTouchingItemsDelaysTheLaterStart()
        {
            using (TempFolder folder = new TempFolder())
            {
                Subtitle subtitle = folder.Load("a.srt", "1\n00:00:01,000 --> 00:00:02,000\nOne\n\n2\n00:00:02,000 --> 00:00:03,000\nTwo\n");

                // With 10 the second start moves from 2000 ms to 2010 ms, which leaves a 10 ms
                // gap, so no pair touches any more.
                subtitle.FixExactOverlaps(10);

                Assert.Equal(TimeSpan.FromMilliseconds(2010), subtitle.SubtitleItems[1].TimeCodeStart);
                Assert.Equal(0, subtitle.TouchingItemsCount);
            }
        }

        [Fact]
        public void ApplyingABuiltInQueryReplacesTheItemText()
        {
            using (TempFolder folder = new TempFolder())
            {
                SubtitleItem item = folder.Load("a.srt", "1\n00:00:01,000 --> 00:00:02,000\nIt costs 1 000\n").SubtitleItems[0];
                // The pattern joins two digits separated by one space through the named groups N1
                // and N2, and its scope is text without formatting codes.
                RegexQuery query = new RegexQuery("Number", "8 8", "(?<N1>[0-9]) (?<N2>[0-9])", RegexQueryScope.TextWithoutCodes, true, false, false, "${N1}${N2}", true);

                query.RunReplacement(item);

                Assert.Equal("It costs 1000", item.Text);
                // The replacement goes through the item, so its parent file is marked modified as
                // well.
                Assert.True(item.Parent.IsModified);
            }
        }

        [Fact]
        public void AQueryWhosePatternDoesNotCompileCannotBeSaved()
        {
            RegexQuery query = new RegexQuery("Mine", "Open group", "(a)", RegexQueryScope.Text, true, false, false, string.Empty, false);
            // The edit fields are copied from the query first, and saveability is then judged on
            // that edit copy.
            query.LoadEditFields();
            Assert.True(query.IsEditSaveable);

            // An unclosed group does not compile, and that alone makes the edit unsaveable.
            query.EditRegexQueryString = "(a";

            Assert.False(query.IsEditSaveable);
        }
    }
}
