/*
 * Checks runtime pieces the game builds on. The event router replays queued text and MIDlet-state
 * events at fixed steps while an interpreted JVM runs on its own thread, and its reset empties
 * every tracker. Record store snapshots carry ids and deletions through a serialized file, and the
 * text tracker writes a length-prefixed snapshot that it reads back unchanged.
 */
using javax.microedition.lcdui;
using MahoLator.Game.EventsV2;
using MahoLator.Game.EventsV2.Trackers;
using MahoLator.Game.Toolkits;
using MahoLator.Game.Toolkits.Rms;
using MahoLator.Game.Toolkits.System;
using MahoTrans;
using MahoTrans.Runtime;
using MahoTrans.Runtime.Config;
using MahoTrans.ToolkitImpls.Clocks;
using MahoTrans.ToolkitImpls.Rms;
using osu.Framework.Platform;
using Xunit;

namespace MahoLator.Game.Tests;

public class JvmTests
{
    [Fact]
    public void RouterReplaysTextAndDestroyAtTheirStepsWhileTheJvmRuns()
    {
        var toolkit = new ToolkitCollection(new RealSystem(), new RealTimeClock(), null!, null!, null!, new VirtualRms(), null!);
        // TimeSpan.TicksPerMillisecond is 10000, so each bunch lasts 1000 ticks, a tenth of a
        // millisecond.
        using var jvm = new JvmState(toolkit, ExecutionManner.Interpreted) { BunchInterval = TimeSpan.TicksPerMillisecond / 10 };
        jvm.AddMahoTransLibrary();
        jvm.LinkAndLock();
        jvm.InitQueue();
        var box = jvm.Allocate<TextBox>();
        // With MaxSize 5, the text "hello world" sent later is expected to arrive cut to "hello".
        box.MaxSize = 5;

        var router = new EventRouterV2(null!);
        router.SetJvm(jvm);
        long exitedAt = -1;
        string? textAtExit = null;
        toolkit.AmsCallbacks = new MLAMS(router)
        {
            OnExit = () =>
            {
                // Captures the cycle and the box content at the moment of destroy, then stops the
                // JVM so the loop thread can end and Join below can return.
                exitedAt = jvm.CycleNumber;
                textAtExit = box.Content;
                jvm.Stop();
            }
        };

        var loop = new Thread(jvm.RunInContinuousMode);
        loop.Start();
        // Waits up to five seconds for the JVM to pass 3 × 1024 = 3072 cycles before anything is
        // scheduled.
        Assert.True(SpinWait.SpinUntil(() => jvm.CycleNumber > 3 * 1024, 5000));
        router.TextChange(box.This, "hello world");
        // The router stamps the event with the step it will run in. The test waits until the JVM
        // is past that step before sending destroy, so the two events fall in different steps.
        var textStep = router.TextChangeEventTracker.Events[0].Step;
        Assert.True(SpinWait.SpinUntil(() => EventRouterV2.CycleToStep(jvm.CycleNumber) > textStep, 5000));
        router.ChangeMIDletState(MIDletStateChange.Destroy);
        Assert.True(loop.Join(5000));

        var destroyStep = router.MIDletStateTracker.Events[0].Step;
        // The destroy ran in the bunch of its own step, after the text had been cut to the box's size.
        Assert.Equal(destroyStep, EventRouterV2.CycleToStep(exitedAt));
        Assert.Equal("hello", textAtExit);
    }

    [Fact]
    public void RouterResetClearsEveryTracker()
    {
        var router = new EventRouterV2(null!);
        router.KeyPress(53);
        router.Touch(10, 20, TouchState.Pressed);
        router.ChoiceSingleSelect(7, 1);
        router.TextChange(7, "ab");
        router.ChangeMIDletState(MIDletStateChange.Pause);
        router.ResizeDisplay(320, 240);

        router.Reset();

        // One event of every kind was scheduled above, and each tracker must be empty after Reset.
        Assert.All(router.GetAllTrackers(), t => Assert.Equal(0, t.EventsCount));
    }

    [Fact]
    public void StorageRmsSnapshotKeepsIdsAndDeletedRecordsThroughTheRecordStoreFile()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        var rms = new StorageRms(new NativeStorage(Path.Combine(root, "a")));
        Assert.True(rms.OpenStore("scores", true));
        Assert.Equal(1, rms.AddRecord("scores", [1, 2]));
        Assert.Equal(2, rms.AddRecord("scores", [3]));
        // Ids start at 1 and rise by one. Deleting record 1 leaves only id 2, while the next id
        // stays 3.
        rms.DeleteRecord("scores", 1);

        var file = new MemoryStream();
        VirtualRmsUtils.Write(rms.TakeSnapshot(), file);
        // Rewinds so Read starts at the beginning of what Write produced.
        file.Position = 0;
        var restored = VirtualRmsUtils.Read(file);
        Assert.Null(restored.GetRecord("scores", 1));
        Assert.Equal(3, restored.GetNextId("scores"));

        var other = new StorageRms(new NativeStorage(Path.Combine(root, "b")));
        other.Apply(restored);
        Assert.Equal(["scores"], other.ListStores());
        Assert.Equal([2], other.GetAllRecordIds("scores"));
        Assert.Equal(new byte[] { 3 }, other.GetRecord("scores", 2));
        // The next id survives the file and Apply, so the new record gets 3 and reuses neither the
        // deleted id nor the surviving one.
        Assert.Equal(3, other.AddRecord("scores", [4]));
    }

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
        // The snapshot begins with a 4-byte length of the remaining bytes, so ApplySnapshot is
        // given only the bytes after that prefix.
        Assert.Equal(data.Length - 4, BitConverter.ToInt32(data, 0));
        copy.ApplySnapshot(data[4..]);
        // Both events come back in scheduling order, each with its step, text box index and text.
        Assert.Equal([(3UL, 7, "ab"), (9UL, 7, "abc")], copy.Events.Select(e => (e.Step, e.TextBox.Index, e.Text)));
    }
}
