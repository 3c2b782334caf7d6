using System.Linq;
using Xunit;

namespace SubHubWpf.Tests
{
    public class ItemJobTests
    {
        [Fact]
        public void EditingTextShowsUnchangedDeletedAndAddedSlices()
        {
            using (TempFolder folder = new TempFolder())
            {
                SubtitleItem item = folder.Load("a.srt", "1\n00:00:01,000 --> 00:00:02,000\nHello old world\n").SubtitleItems[0];

                item.Text = "Hello new world";

                Assert.Equal(new[] { "NoChange:Hello ", "Delete:old", "Add:new", "NoChange: world" },
                    item.DiffSlices.Values.Select(s => s.Type + ":" + s.Text));
            }
        }
    }
}
