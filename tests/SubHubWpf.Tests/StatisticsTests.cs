/*
 * Checks the figures computed on load: warning counts, the link from each item to the next in
 * time, the timing flags and the formatting code counts. Every test loads a small SRT string
 * through TempFolder and reads properties of the file or its items. The second test also deletes
 * an item and recomputes the order.
 */
using System;
using System.Linq;
using Xunit;

namespace SubHubWpf.Tests
{
    public class StatisticsTests
    {
        [Fact]
        public void WarningsAreTimingAndFormattingProblems()
        {
            using (TempFolder folder = new TempFolder())
            {
                // One warning comes from the unclosed <i> and one from an end earlier than its
                // start, so the count is 2.
                Subtitle subtitle = folder.Load("a.srt", "1\n00:00:01,000 --> 00:00:02,000\n<i>open\n\n2\n00:00:04,000 --> 00:00:03,000\nbackwards\n");

                Assert.Equal(2, subtitle.WarningCount);
            }
        }

        [Fact]
        public void EveryItemButTheLastIsFollowedByTheNextInTime()
        {
            using (TempFolder folder = new TempFolder())
            {
                Subtitle subtitle = folder.Load("a.srt", "1\n00:00:01,000 --> 00:00:02,000\nA\n\n2\n00:00:03,000 --> 00:00:04,000\nB\n\n3\n00:00:06,000 --> 00:00:07,000\nC\n");
                SubtitleItem a = subtitle.SubtitleItems[0], b = subtitle.SubtitleItems[1], c = subtitle.SubtitleItems[2];

                Assert.Same(b, a.Following);
                // The gap runs from an item's end to the next item's start: 2 s to 3 s gives 1 s,
                // and 4 s to 6 s gives 2 s.
                Assert.Equal(TimeSpan.FromSeconds(1), a.TimeTillFollowing);
                Assert.Same(c, b.Following);
                Assert.Equal(TimeSpan.FromSeconds(2), b.TimeTillFollowing);
                // The last item has no follower and a zero gap.
                Assert.Null(c.Following);
                Assert.Equal(TimeSpan.Zero, c.TimeTillFollowing);

                subtitle.DeleteItem(c);
                subtitle.CalculateItemsOrder();

                // Once the last item is deleted and the order recomputed, b becomes last and loses
                // its follower.
                Assert.Null(b.Following);
                Assert.Equal(TimeSpan.Zero, b.TimeTillFollowing);
            }
        }

        [Fact]
        public void TimingFlagsAfterLoad()
        {
            using (TempFolder folder = new TempFolder())
            {
                // Items 1 and 2 touch at 2 s, and item 3 starts at 2.5 s inside item 2. Item 4 at
                // 20 s comes before item 5 at 10 s in file order, and item 5 ends before it
                // starts.
                Subtitle subtitle = folder.Load("a.srt",
                    "1\n00:00:01,000 --> 00:00:02,000\nA\n\n2\n00:00:02,000 --> 00:00:03,000\nB\n\n3\n00:00:02,500 --> 00:00:04,000\nC\n\n" +
                    "4\n00:00:20,000 --> 00:00:30,000\nE\n\n5\n00:00:10,000 --> 00:00:09,000\nD\n");

                // The 10 s span is flagged as too long and the negative span as too short; both
                // items of the misordered pair are flagged out of order.
                Assert.Equal(new[] { "A: touching", "B: touching overlapping", "C: overlapping", "E: long outoforder", "D: negative short outoforder" },
                    subtitle.SubtitleItems.Select(i => i.Text + ":" + (i.IsTouching ? " touching" : "") + (i.IsOverlapping ? " overlapping" : "")
                        + (i.IsNegativeDuration ? " negative" : "") + (i.IsTimingTooShort ? " short" : "") + (i.IsTimingTooLong ? " long" : "")
                        + (i.IsOutOfOrder ? " outoforder" : "")));
                // Flags are counted per item, two of each kind here, and timing problems decide
                // the status.
                Assert.Equal(2, subtitle.TouchingItemsCount);
                Assert.Equal(2, subtitle.OverlappingItemsCount);
                Assert.Equal(2, subtitle.OutOfOrderItemsCount);
                Assert.Equal(SubtitleStatus.TimingProblems, subtitle.Status);
            }
        }

        [Fact]
        public void FormattingCodesAreCountedCheckedAndRemoved()
        {
            using (TempFolder folder = new TempFolder())
            {
                // There are four codes: <i>, </i>, <b> and [u]. The <b> and [u] have no closing
                // code, which gives two mismatches, and these are also the file's formatting
                // problem total.
                Subtitle subtitle = folder.Load("a.srt", "1\n00:00:01,000 --> 00:00:02,000\n<i>Hi</i> <b>there\n[u]you\n");
                SubtitleItem item = subtitle.SubtitleItems[0];

                Assert.Equal(4, item.FormattingCodesCount);
                Assert.Equal(2, item.FormattingCodesMismatchCount);
                Assert.Equal(2, subtitle.TotalFormattingProblemCount);
                Assert.Equal("Hi there\nyou", item.TextWithFormatCodesRemoved);
                // "Hi there" has 8 characters and "you" has 3, so the newline is not counted.
                Assert.Equal(11, item.CharacterCount);
            }
        }
    }
}
