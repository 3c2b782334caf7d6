using System;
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
                Assert.Equal(TimeSpan.FromSeconds(1), a.TimeTillFollowing);
                Assert.Same(c, b.Following);
                Assert.Equal(TimeSpan.FromSeconds(2), b.TimeTillFollowing);
                Assert.Null(c.Following);
                Assert.Equal(TimeSpan.Zero, c.TimeTillFollowing);

                subtitle.DeleteItem(c);
                subtitle.CalculateItemsOrder();

                Assert.Null(b.Following);
                Assert.Equal(TimeSpan.Zero, b.TimeTillFollowing);
            }
        }
    }
}
