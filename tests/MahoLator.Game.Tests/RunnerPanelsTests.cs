/*
 * Launches a Snake MIDlet through AppHarness and exercises the runner's panels and windows:
 * display config, log, stdout, statistics, clock, timeline, keypad, watchers and debugger. launch
 * imports the JAR, applies optional settings commands and drops the JAR again so it starts
 * directly. until polls console dumps because the JVM thread runs in real time. Several tests
 * reach past the UI to the JVM, the event router or the media toolkit to cause events directly.
 * Where a passing JVM step would change the result, they suspend the JVM with F9 first.
 */
using System.Text;
using MahoLator.Game.EventsV2;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Timeline;
using MahoLator.Game.Toolkits.Media;
using MahoLator.Game.Toolkits.System;
using MahoLator.Game.Ui.Loader;
using MahoLator.Game.Ui.Runner;
using MahoLator.Game.Ui.Runner.Panels.Log;
using MahoLator.Game.Ui.Runner.Windows;
using MahoLator.Game.Ui.Runner.Windows.WatcherComponents;
using MahoTrans.Runtime;
using MahoTrans.Runtime.Exceptions;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using osu.Framework.Testing;
using osuTK.Input;
using Xunit;

namespace MahoLator.Game.Tests;

public class RunnerPanelsTests
{
    /// <summary>
    /// Imports a JAR, runs the given commands on its settings screen, drops it again (a known JAR launches at once) and
    /// waits for the runner.
    /// </summary>
    private static AppHarness launch(AppHarness? app = null, params string[] setup)
    {
        // A harness passed in keeps settings already made through its UI, as the layout test
        // needs; otherwise a fresh one is made.
        app ??= new AppHarness();
        string jar = app.MakeJar("snake.jar", "MIDlet-1: Snake, /icon.png, com.example.Snake\nMIDlet-Name: Snake\nMIDlet-Vendor: Example\nMIDlet-Version: 1.0", "com.example.Snake");
        // Setup commands run on the settings screen shown after the first drop, and Escape leaves
        // that screen before the second drop.
        app.Run([$"drop {jar}", "wait 300", ..setup, "key Escape", "wait 300", $"drop {jar}"]);
        until(app, d => d.Contains("DefaultRunnerScreen"));
        // The runner takes keys once it has completed loading, a frame after it shows.
        app.Run("wait 100");
        return app;
    }

    /// <summary>The JVM thread runs in real time, so its effects are waited for.</summary>
    private static string until(AppHarness app, Func<string, bool> done, params string[] commands)
    {
        string dump = app.Run(commands);
        // At most 200 polls, each a 30 ms sleep plus a 20 ms console wait, so about ten seconds.
        // The last dump is returned even if done never held, leaving the assertion to the caller.
        for (var i = 0; i < 200 && !done(dump); i++)
        {
            Thread.Sleep(30);
            dump = app.Run("wait 20");
        }

        return dump;
    }

    /// <summary>
    /// Single throws if there is no runner screen or more than one.
    /// </summary>
    private static RunnerScreen runner(AppHarness app) => app.Game.ChildrenOfType<RunnerScreen>().Single();

    [Fact]
    public void DisplayRotationResizesAndIsRecorded()
    {
        using var app = launch();
        string config = app.Run("key Control+Y", "wait 300");
        // Rotating swaps the two size fields, so 240 then 320 becomes 320 then 240.
        string rotated = until(app, d => d.Contains("BelleIntegerField: 320\nBelleIntegerField: 240"), "click Rotate display");
        string timeline = app.Run("key Control+T", "wait 300");

        Assert.Contains("BelleLabelledText: No active screen.", config);
        Assert.Contains("BelleIntegerField: 240\nBelleIntegerField: 320", config);
        Assert.Contains("BelleIntegerField: 320\nBelleIntegerField: 240", rotated);
        // The rotation also reaches the timeline as a recorded resize with the swapped sizes.
        Assert.Contains("Width: 320, Height: 240", timeline);
    }

    [Fact]
    public void ThrownExceptionIsLoggedWithObjectLinkUntilCleared()
    {
        using var app = launch();
        var jvm = runner(app).Jvm.Jvm;
        using (new JvmContext(jvm))
            Assert.Throws<JavaThrowable>(() => jvm.Throw<java.lang.IllegalArgumentException>());

        string log = app.Run("key Control+L", "wait 300");
        // Clicking the object link in the exception entry opens a watcher on the thrown object.
        string watcher = app.Run("click (ref32)", "wait 300");
        // The per-category filters: the button shows neither text nor tooltip to click by.
        app.Game.ChildrenOfType<FilterButton>().Single().ShowPopover();
        // Clicking Loader in the filter popover hides that category, so the loader line disappears
        // while the exception entry stays.
        string noLoader = app.Run("wait 300", "click Loader", "wait 300");
        string cleared = app.Run("click Clear all messages", "wait 300");

        Assert.Contains("[Loader] Loaded com/example/Snake", log);
        Assert.Contains("Exception thrown: java/lang/IllegalArgumentException", log);
        Assert.Contains("ObjectWatcher: ", watcher);
        Assert.DoesNotContain("[Loader]", noLoader);
        Assert.Contains("Exception thrown", noLoader);
        Assert.DoesNotContain("Exception thrown", cleared);
    }

    [Fact]
    public void StdoutPanelShowsLinesAndTheLineInProgress()
    {
        using var app = launch();
        var system = (RealSystem)runner(app).Jvm.Jvm.Toolkit.System;
        // Bytes go in one at a time, and the text ends without a newline. That leaves "game o" as
        // the line still in progress, which the panel shows too.
        foreach (byte b in Encoding.UTF8.GetBytes("score: 10\ngame o"))
            system.PrintOut(b);

        string dump = app.Run("key Control+P", "wait 300");

        Assert.Contains("Standard output", dump);
        Assert.Contains("score: 10", dump);
        Assert.Contains("game o", dump);
    }

    [Fact]
    public void StatisticsClockAndEventRouterPanelsOpen()
    {
        using var app = launch();
        // One command list opens three panels; each Contains check matches text from one of them.
        string dump = app.Run("key Control+F", "key Control+I", "key Control+U", "wait 300", "click Event router", "wait 300");

        Assert.Contains("Alive objects", dump);
        Assert.Contains("Current cycle", dump);
        Assert.Contains("Not implemented", dump);
    }

    [Fact]
    public void ClockPanelsFirstSpeedCountsOnlyFromItsOpening()
    {
        using var app = launch();
        var jvm = runner(app).Jvm.Jvm;
        // The JVM has run a while before the panel opens.
        Thread.Sleep(1000);
        // The cycle count is taken just before the panel opens, after a second of running.
        long opened = jvm.CycleNumber;
        string dump = app.Run("key Control+I", "wait 1100");
        // The panel shows its speed followed by kCpS; the regex takes the digits before it.
        long speed = long.Parse(System.Text.RegularExpressions.Regex.Match(dump, @"(\d+)kCpS").Groups[1].Value);

        // Multiplying by 1024 turns the shown figure back into cycles, which may not exceed the
        // cycles run since opening. For example, 3000 cycles since opening allows at most 2 kCpS.
        // So time before the panel opened must not count.
        Assert.InRange(speed * 1024, 0, jvm.CycleNumber - opened);
    }

    [Fact]
    public void TimelineListsLanesAndCapsZoom()
    {
        using var app = launch();
        string dump = app.Run("key Control+T", "wait 300");
        // The front-most of the two zoom-in buttons zooms ten times a click.
        string zoomIn = $"click {FontAwesome.Solid.SearchPlus.Icon}";
        // Three zoom-ins, each given time to settle, before the zoom value is read and expected to
        // have stopped at 40.
        app.Run(zoomIn, "wait 600", zoomIn, "wait 600", zoomIn, "wait 600");

        // A fresh run has no tracked events yet, and Display size is the first lane listed.
        Assert.Contains("Tracked events in total: 0)\n    SpriteText: Display size", dump);
        Assert.Equal(40, app.Game.ChildrenOfType<DrawableTimeline>().Single().Zoom);
    }

    [Fact]
    public void TimelineLaneTakesAResizeRecordedRightAfterATimelineLoad()
    {
        using var app = launch();
        var router = app.Game.ChildrenOfType<LoaderScreen>().Single().Router;
        // TakeSnapshot leaves the stream at its end, so load rewinds it before reading, then syncs
        // the router.
        void load(MemoryStream s)
        {
            s.Position = 0;
            router.LoadSnapshot(s);
            router.SyncAfterLoad();
        }
        MemoryStream empty = new(), resized = new();
        // This snapshot is taken before any resize, so loading it clears the resize lane.
        router.TakeSnapshot(empty);
        router.ResizeDisplay(320, 240);
        // The resize is dispatched, then the JVM is suspended, as a snapshot load does, so no dispatch waits for the update thread this test drives.
        until(app, _ => router.GetAllTrackers().Last().PointerAtEnd, "wait 100");
        until(app, d => d.Contains("(suspended)"), "key F9", "wait 300");
        // This snapshot holds the one resize event.
        router.TakeSnapshot(resized);
        // Loading the empty snapshot and then opening the timeline puts the lane on screen with no
        // events.
        load(empty);
        app.Run("key Control+T", "wait 300");

        // The open lane gets a whole new list and, before its next frame, one more event after it.
        load(resized);
        router.ResizeDisplay(240, 320);
        string dump = app.Run("wait 100");

        // Two resize entries: the one from the reloaded snapshot and the one added straight after
        // it.
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Count(dump, "DrawableEvent: \\(tooltip: Width"));
    }

    [Fact]
    public void KeypadPressIsRecorded()
    {
        using var app = launch();
        IReadOnlyTracker key() => app.Game.ChildrenOfType<LoaderScreen>().Single().Router.GetKeyTrackerOrCreate(53);
        // With the JVM suspended no step passes while the console's click holds: within one JVM step the two cancel out.
        until(app, d => d.Contains("(suspended)"), "key Control+K", "key F9", "wait 300");
        // F5 resumes the JVM only after the click has both pressed and released the key.
        app.Run("click 5", "key F5", "wait 100");
        Assert.Equal(0, key().EventsCount);

        // A press held until the JVM has taken it.
        var five = app.Game.ChildrenOfType<SpriteText>().Single(t => t.Text.ToString() == "5").Parent!;
        // Mouse events go straight to the key's drawable instead of through the console, so the
        // gap between press and release is set here.
        five.TriggerEvent(new MouseDownEvent(app.Host.Root.CurrentState, MouseButton.Left));
        Assert.True(SpinWait.SpinUntil(() => key().NextEvent == 1, 5000));
        five.TriggerEvent(new MouseUpEvent(app.Host.Root.CurrentState, MouseButton.Left));

        // Both the press and the release are counted this time, giving two events on the lane.
        Assert.Contains("Tracked events in total: 2)\n    SpriteText: Key 53", app.Run("key Control+T", "wait 300"));
    }

    [Fact]
    public void ConsoleTapsOnTheStartsHostReachTheMIDletEachTime()
    {
        // The start's own host runs the console in real time, as the JVM runs.
        string? xdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        // XDG_DATA_HOME is pointed at a throwaway folder for the desktop host. The finally block
        // restores the old value and deletes the folder.
        var data = Directory.CreateTempSubdirectory("ml-desktop");
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", data.FullName);
        try
        {
            using var app = launch(new AppHarness(host: osu.Framework.Host.GetSuitableDesktopHost("MahoLator")));
            var router = app.Game.ChildrenOfType<LoaderScreen>().Single().Router;
            // Six taps of the 2 key through the console.
            app.Run("key 2", "key 2", "key 2", "key 2", "key 2", "key 2", "wait 100");

            // Twelve events: a press and a release for each of the six taps.
            Assert.Equal(12, ((IReadOnlyTracker)router.GetKeyTrackerOrCreate(50)).EventsCount);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", xdg);
            data.Delete(true);
        }
    }

    [Fact]
    public void KeypadOfLayoutWithoutPhysicalKeysSaysSo()
    {
        var app = new AppHarness();
        // Creates an empty input layout named Bare, then backs out of the three screens opened on
        // the way.
        app.Run("click Input settings", "wait 300", "click Open list", "wait 300", "click Create empty", "wait 300", "type Bare", "key Enter", "wait 300",
            "key Escape", "wait 300", "key Escape", "wait 300", "key Escape", "wait 300");
        // The Bare layout is picked on the MIDlet's settings screen before launch.
        using var _ = launch(app, "click Nokia / SonyEricsson", "wait 300", "click Bare", "wait 300");

        Assert.Contains("No physical layout", app.Run("key Control+K", "wait 300"));
    }

    [Fact]
    public void WatchersOpenAndObjectWatcherNoticesHeapReplaced()
    {
        using var app = launch();
        var jvm = runner(app).Jvm.Jvm;
        string dump = app.Run("key Control+U", "wait 300", "click Statics watcher", "wait 300", "click Media watcher", "wait 300");
        // The watcher is opened on a newly allocated string, an object in the current heap only.
        runner(app).OpenWindow(ObjectWatcher.CreateFor(jvm.ResolveObject(jvm.AllocateString("x"))));
        string watched = app.Run("wait 300");
        // A loaded snapshot brings a heap of its own.
        app.Run("key F7", "wait 300", "key F8", "wait 300", "click Load latest");
        // The watcher is polled until it reports its object gone once the snapshot's heap replaces
        // the current one.
        string deleted = until(app, d => d.Contains("Object was deleted from the heap."));

        Assert.Contains("StaticsWatcher: Static fields", dump);
        Assert.Contains("No active media", dump);
        Assert.Contains("ObjectWatcher: Instance fields", watched);
        Assert.DoesNotContain("deleted", watched);
        Assert.Contains("Object was deleted from the heap.", deleted);
    }

    [Fact]
    public void MediaWatcherListsEachPlayerOnceAfterAReloadOffTheUpdateThread()
    {
        using var app = launch();
        var jvm = runner(app).Jvm.Jvm;
        var media = (BassMediaToolkit)jvm.Toolkit.Media;
        until(app, d => d.Contains("(suspended)"), "key Control+U", "wait 300", "click Media watcher", "key F9", "wait 300");
        // Off the update thread a player is created, then a snapshot holding it is loaded, before the watcher's next frame.
        var snapshot = new MemoryStream();
        // Create, snapshot and restore all run on another thread and are joined before the next
        // frame, so the watcher sees both changes together.
        var thread = new Thread(() =>
        {
            using (new JvmContext(jvm))
                media.Create([1, 2, 3], "audio/x-wav", default);
            media.TakeSnapshot(snapshot);
            snapshot.Position = 0;
            media.RestoreSnapshot(snapshot, false);
        });
        thread.Start();
        thread.Join();
        app.Run("wait 100");

        // One entry is expected for the player, not one from before the restore and one from after
        // it.
        Assert.Single(app.Game.ChildrenOfType<AudioEntry>());
    }

    [Fact]
    public void PanelReopenedInAWindowFillsIt()
    {
        using var app = launch();
        // The log panel is moved into a window from its header menu; Control+L twice then closes
        // the panel and opens it again.
        app.Run("key Control+L", "wait 300", "rclick Log filters", "wait 300", "click Move to window", "wait 300", "key Control+L", "wait 300", "key Control+L", "wait 300");
        var panel = app.Game.ChildrenOfType<MahoLator.Game.Ui.Runner.Panels.LogPanel>().Single();

        // Reopened, the panel should fill the window's content area.
        Assert.Equal(panel.Parent!.ChildSize, panel.DrawSize);
    }

    [Fact]
    public void DebuggerStepsTheSelectedThread()
    {
        using var app = launch();
        string running = app.Run("key Control+D", "wait 300");
        string paused = until(app, d => d.Contains("(suspended)"), "key F9", "wait 300");
        // F10 with no thread selected only shows a hint and steps nothing.
        string noThread = app.Run("key F10", "wait 300");
        var jvm = runner(app).Jvm.Jvm;
        long cycle = jvm.CycleNumber;
        app.Run("click Thread #1", "key F11", "wait 300");

        Assert.Contains("JVM is running", running);
        Assert.Contains("(suspended)", paused);
        Assert.Contains("Select a thread to perform step in it.", noThread);
        // The step moves the cycle count by exactly 1024 from the value read while the JVM was
        // suspended.
        Assert.Equal(cycle + 1024, jvm.CycleNumber);
    }
}
