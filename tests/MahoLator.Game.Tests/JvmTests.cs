using MahoLator.Game.EventsV2.Trackers;
using Xunit;

namespace MahoLator.Game.Tests;

public class JvmTests
{
    [Fact]
    public void TextTrackerSnapshotReadsBackWhatItWrote()
    {
        var tracker = new TextChangeTracker();
        tracker.Schedule(new TextChangeEvent(7, "ab", 3));
        tracker.Schedule(new TextChangeEvent(7, "abc", 9));
        var s = new MemoryStream();
        tracker.TakeSnapshot(s);

        var copy = new TextChangeTracker();
        var data = s.ToArray();
        Assert.Equal(data.Length - 4, BitConverter.ToInt32(data, 0));
        copy.ApplySnapshot(data[4..]);
        Assert.Equal([(3UL, 7, "ab"), (9UL, 7, "abc")], copy.Events.Select(e => (e.Step, e.TextBox.Index, e.Text)));
    }
}
