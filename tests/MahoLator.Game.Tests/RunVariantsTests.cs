/*
 * Imports a Snake JAR for each test instance, then drives RTA runs through console commands. The
 * steps are: set the strict real-time clock, start an attempt, export its record stores and
 * timeline, and replay that export in an advanced run. The loader and the JVM run on their own
 * threads in real time, so results are polled from console dumps. A fixed frame count is not
 * relied on. rtaRunExported builds on startStrictRta and returns the single export folder that
 * later tests inspect.
 */
using Xunit;

namespace MahoLator.Game.Tests;

/// <summary>Jobs 12-14: RTA attempts, their export, and an advanced run replaying the export.</summary>
public class RunVariantsTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own harness, released in
    /// Dispose.
    /// </summary>
    private readonly AppHarness app = new();

    public RunVariantsTests()
    {
        string jar = app.MakeJar("snake.jar", "MIDlet-1: Snake, /icon.png, com.example.Snake\nMIDlet-Name: Snake\nMIDlet-Vendor: Example", "com.example.Snake");
        // The first drop imports the JAR and leaves its settings screen open; each test starts
        // from there.
        app.Run($"drop {jar}", "wait 500");
    }

    public void Dispose() => app.Dispose();

    /// <summary>The loader works on a thread of its own, in real time.</summary>
    private string waitFor(string text)
    {
        string dump = "";
        // Each pass runs the console for 50 ms and keeps the dump. The loop ends when the text
        // appears or after 100 passes. The last dump is returned either way, so a missing text
        // does not throw here.
        for (var i = 0; i < 100 && !(dump = app.Run("wait 50")).Contains(text); i++)
            Thread.Sleep(50);
        return dump;
    }

    /// <summary>
    /// Takes the last space-separated token before the Current cycle line. For example, "Cycles:
    /// 1024\n    TextFlowContainer: Current cycle" gives 1024. If the line is absent, IndexOf gives
    /// -1 and the range throws.
    /// </summary>
    private static long cycle(string dump) => long.Parse(dump[..dump.IndexOf("\n    TextFlowContainer: Current cycle", StringComparison.Ordinal)].Split(' ')[^1]);

    /// <summary>Sets the strict clock on the setup screen, starts an RTA attempt and waits out its countdown.</summary>
    private void startStrictRta()
    {
        // Starts on the settings screen left open by the constructor, picks strict real time,
        // escapes to the list, then starts RTA from the Snake context menu.
        app.Run("click RealTime", "wait 300", "click Strict", "wait 300", "key Escape", "wait 500", "rclick Snake", "wait 300", "click RTA mode", "wait 300", "click Start");
        waitFor("RtaRunnerScreen");
        // The JVM starts once the countdown is over.
        app.Run("wait 2500");
    }

    /// <summary>Starts a strict RTA attempt, presses a key, quits and exports; returns the export folder.</summary>
    private string rtaRunExported()
    {
        startStrictRta();
        RunnerJobsTests.hold(app, osu.Framework.Input.Bindings.InputKey.Number5);
        app.Run("wait 100", "click Kill JVM", "wait 300", "click Quit", "wait 500", "click Export timeline", "wait 300");
        // Single throws unless exactly one export folder exists, so each test exports at most
        // once.
        return Directory.GetDirectories(Path.Combine(app.Dir, "data", "exports")).Single();
    }

    [Fact]
    public void RtaNeedsStrictModeThenResetsToItsStart()
    {
        // Escaping before strict mode is set makes choosing RTA mode show the refusal captured
        // here.
        string refused = app.Run("key Escape", "wait 500", "rclick Snake", "wait 300", "click RTA mode", "wait 300");
        app.Run("click Go to settings", "wait 300", "click RealTime", "wait 300", "click Strict", "wait 300", "key Escape", "wait 500", "click Start");
        waitFor("RtaRunnerScreen");
        app.Run("wait 2500");
        // The extra sleep lets cycles build up, so that the value read after the reset can be
        // compared as smaller.
        Thread.Sleep(300);
        long running = cycle(app.Run("wait 50"));
        // Control+R resets the attempt, so the cycle read right after it should fall below the one
        // read before.
        long reset = cycle(app.Run("key Control+R", "wait 20"));
        app.Run("click Kill JVM", "wait 300", "click Quit", "wait 500", "click Run again");

        Assert.Contains("RTA can be started only in strict mode. Please reconfigure the MIDlet.", refused);
        Assert.True(reset < running, $"{reset} after reset, {running} before");
        Assert.Contains("screen: RtaRunnerScreen", waitFor("RtaRunnerScreen"));
    }

    [Fact]
    public void StrictClockPassedTimeKeepsStepWithRealTime()
    {
        startStrictRta();
        var jvm = RunnerJobsTests.find<MahoLator.Game.Ui.Runner.RunnerScreen>(app).Jvm.Jvm;
        var clock = jvm.Toolkit.Clock;
        // Passed time is read as a difference between two readings three wall-clock seconds apart,
        // so whatever passed before the first reading cancels out.
        long start = clock.GetPassedClrTicks(jvm.CycleNumber);
        var real = System.Diagnostics.Stopwatch.StartNew();
        Thread.Sleep(3000);
        long passed = clock.GetPassedClrTicks(jvm.CycleNumber) - start;

        // 166667 ticks a bunch: about 60 bunches a second.
        Assert.InRange(passed, real.Elapsed.Ticks * 0.95, real.Elapsed.Ticks * 1.05);
    }

    [Fact]
    public void RtaExportHoldsRecordStoresAndTimeline()
    {
        string folder = rtaRunExported();

        Assert.StartsWith("RTA_Snake_", Path.GetFileName(folder));
        // The export holds record stores from before and after the attempt plus the timeline, and
        // nothing else.
        Assert.Equal(["rs_after.mlrs", "rs_before.mlrs", "timeline.mltl"], Directory.GetFiles(folder).Select(Path.GetFileName).Order());
    }

    [Fact]
    public void AdvancedRunReplaysImportedTimelineWithDebuggerAndHeapTrace()
    {
        string folder = rtaRunExported();
        app.Run("key Escape", "wait 500", "rclick Snake", "wait 300", "click Advanced run", "wait 300");
        // Pressing Run after choosing Load from file with nothing loaded gives the
        // missing-timeline message.
        string missing = app.Run("click Load from file", "click Run", "wait 100");
        // Drops are taken 100 ms after the last one.
        app.Run($"drop {Path.Combine(folder, "rs_before.mlrs")}", "wait 200", $"drop {Path.Combine(folder, "timeline.mltl")}", "wait 200", "click Stop debugger", "click Trace heap", "click Run");
        string run = waitFor("(suspended)");
        string timeline = app.Run("key Control+T", "wait 300");

        Assert.Contains("Timeline file not loaded. Import it.", missing);
        Assert.Contains("title: MahoLator | Snake (suspended)", run);
        Assert.Contains("DebuggerActionButton: Step over", run);
        // The replayed timeline shows two tracked events on the key lane, from the press and
        // release made by hold.
        Assert.Contains("(tooltip: Tracked events in total: 2)\n    SpriteText: Key 53", timeline);
        // Trace heap writes exactly one heap-*.log somewhere under the MIDlet data folders.
        Assert.Single(Directory.GetFiles(Path.Combine(app.Dir, "data", "midlets"), "heap-*.log", SearchOption.AllDirectories));
    }
}
