using javax.microedition.lcdui;
using MahoLator.Game.EventsV2;
using MahoLator.Game.EventsV2.Trackers;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Lcdui.Screens;
using MahoLator.Game.Toolkits.Display;
using MahoLator.Game.Ui.Loader;
using MahoLator.Game.Ui.Runner;
using MahoTrans.Handles;
using MahoTrans.Runtime;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Bindings;
using osu.Framework.Testing;
using osuTK.Input;
using Xunit;

namespace MahoLator.Game.Tests;

/// <summary>
/// Jobs 15-22 through the whole program: a JAR dropped and run, then the runner driven by the console commands.
/// </summary>
public class RunnerJobsTests
{
    private const string manifest = "MIDlet-1: Snake, /icon.png, com.example.Snake\nMIDlet-Name: Snake\nMIDlet-Vendor: Example\nMIDlet-Version: 1.0";

    private static void waitFor(AppHarness app, string text)
    {
        // The loader and the JVM work on threads of their own, in real time.
        for (var i = 0; i < 100 && !app.Run("wait 50").Contains(text); i++)
            Thread.Sleep(50);
    }

    /// <summary>Drops a new JAR and runs it; with <paramref name="advanced"/> commands it runs through "Advanced run options".</summary>
    private static AppHarness launch(params string[] advanced)
    {
        var app = new AppHarness();
        app.Run($"drop {app.MakeJar("snake.jar", manifest, "com.example.Snake")}", "wait 300");
        // A known JAR dropped again launches at once.
        if (advanced.Length == 0)
            app.Run("key Escape", "wait 300", $"drop {Path.Combine(app.Dir, "snake.jar")}");
        else
            app.Run(["click Advanced run", "wait 300", .. advanced, "click Run"]);
        waitFor(app, "Kill JVM and quit");
        app.Run("wait 100");
        return app;
    }

    internal static T find<T>(AppHarness app) => app.Host.Root.ChildrenOfType<T>().Single();

    internal static EventRouterV2 router(AppHarness app) => find<LoaderScreen>(app).Router;

    /// <summary>Holds a key until the JVM has gone past the step the press is stamped with, as a player does.</summary>
    internal static void hold(AppHarness app, InputKey key)
    {
        app.Host.Root.PressKey(key);
        var step = router(app).NextStep;
        SpinWait.SpinUntil(() => router(app).NextStep > step, 5000);
        app.Host.Root.ReleaseKey(key);
    }

    /// <summary>Does what a MIDlet calling Display.setCurrent does.</summary>
    private static DisplayableHandle show<T>(AppHarness app) where T : Displayable, new()
    {
        var jvm = find<RunnerScreen>(app).Jvm.Jvm;
        var display = (DisplayManager)jvm.Toolkit.Display;
        DisplayableHandle handle;
        using (new JvmContext(jvm))
            display.SetCurrent(handle = display.Register(jvm.Allocate<T>().This));
        app.Run("wait 100");
        return handle;
    }

    /// <summary>A canvas shown, painted into its graphics and flushed, as a MIDlet's paint does.</summary>
    private static void paint(AppHarness app)
    {
        var handle = show<Canvas>(app);
        var jvm = find<RunnerScreen>(app).Jvm.Jvm;
        var display = (DisplayManager)jvm.Toolkit.Display;
        using (new JvmContext(jvm))
        {
            display.GetGraphics(handle);
            display.Flush(handle);
        }

        app.Run("wait 100");
    }

    private static string dataFolder(AppHarness app, string name) =>
        Directory.GetDirectories(Path.Combine(app.Dir, "data", "midlets")).Single() + "/" + name;

    [Fact]
    public void HeldKeysAndCanvasTouchesAreRecordedUntilTheMIDletIsPaused()
    {
        using var app = launch();
        var events = router(app);
        show<Canvas>(app);
        hold(app, InputKey.Up);
        var canvas = find<DrawableCanvas>(app).ScreenSpaceDrawQuad.Centre;
        app.Host.Root.MoveMouseTo(canvas);
        app.Host.Root.Click(MouseButton.Left);
        // Ctrl+B turns touch input off.
        app.Run("key Control+B");
        app.Host.Root.Click(MouseButton.Left);

        Assert.Equal(2, ((IReadOnlyTracker)events.GetKeyTrackerOrDefault(-1)!).EventsCount);
        Assert.Equal(2, ((IReadOnlyTracker)events.TouchTracker).EventsCount);

        string paused = app.Run("key Control+H", "wait 100");
        hold(app, InputKey.Down);
        Assert.Contains("MIDlet is paused", paused);
        Assert.Null(events.GetKeyTrackerOrDefault(-2));
    }

    [Fact]
    public void LcduiListCommandAndTextInputAreRecorded()
    {
        using var app = launch();
        var events = router(app);
        var jvm = find<RunnerScreen>(app).Jvm.Jvm;
        var display = (DisplayManager)jvm.Toolkit.Display;
        using (new JvmContext(jvm))
        {
            var list = jvm.Allocate<List>();
            list.Type = ChoiceType.IMPLICIT;
            list.Items = [new List.Entry { Text = jvm.AllocateString("New game") }, new List.Entry { Text = jvm.AllocateString("High scores") }];
            list.SelectedIndexes = [true, false];
            var exit = jvm.Allocate<Command>();
            exit.Type = 7;
            var handle = display.Register(list.This);
            display.CommandsUpdated(handle, [exit.This], default);
            display.SetCurrent(handle);
        }

        // Down and Enter pick the next item; F2 is the right soft key, where an exit command sits.
        app.Run("wait 100", "click High scores", "key Down", "key Enter", "key F2", "wait 100");
        Assert.NotEqual(0, ((IReadOnlyTracker)events.SingleSelectTracker).EventsCount);
        Assert.Equal(1, ((IReadOnlyTracker)events.CommandTracker).EventsCount);

        using (new JvmContext(jvm))
        {
            var box = jvm.Allocate<TextBox>();
            (box.MaxSize, box.Content) = (20, "Zoe");
            display.SetCurrent(display.Register(box.This));
        }

        Assert.Contains("ZoeBob", app.Run("wait 100", "click Zoe", "type Bob", "wait 100"));
        Assert.Equal(1, ((IReadOnlyTracker)events.TextChangeEventTracker).EventsCount);
    }

    [Fact]
    public void PausedMIDletIsRecordedOnceAndRefusesSnapshots()
    {
        using var app = launch();
        var states = router(app).MIDletStateTracker;

        string paused = app.Run("key Control+K", "wait 300", "click Send pause signal to MIDlet", "wait 100", "key F7", "wait 100");
        router(app).ChangeMIDletState(MIDletStateChange.Pause);
        // A keypad key clicked while paused sends nothing, not even its release on resume.
        string resumed = app.Run("click 5", "click Send resume signal to MIDlet", "wait 100");

        Assert.Contains("Unpause it to interact with display.", paused);
        Assert.Contains("Unpause MIDlet before taking a snapshot.", paused);
        Assert.DoesNotContain("MIDlet is paused", resumed);
        Assert.Equal([MIDletStateChange.Pause, MIDletStateChange.Resume], states.Events.Select(e => e.StateChange));
        Assert.Null(router(app).GetKeyTrackerOrDefault('5'));
        Assert.Empty(Directory.GetDirectories(dataFolder(app, "snapshots")));
    }

    [Fact]
    public void SuspendedJvmShowsInTheTitleAndStopsCounting()
    {
        using var app = launch();
        var jvm = find<RunnerScreen>(app).Jvm;

        // The JVM thread ends the bunch it runs, then the title follows.
        app.Run("key F9");
        waitFor(app, "(suspended)");
        var cycle = jvm.Jvm.CycleNumber;
        Thread.Sleep(20);
        Assert.Contains("title: MahoLator | Snake (suspended)", app.Run("wait 10"));
        Assert.Equal(cycle, jvm.Jvm.CycleNumber);

        app.Run("key F5");
        Assert.True(SpinWait.SpinUntil(() => jvm.Jvm.CycleNumber > cycle, 5000));
        Assert.Contains("title: MahoLator | Snake\n", app.Run("wait 10").ReplaceLineEndings("\n"));
    }

    [Fact]
    public void ExitedRunOnADetachedStoreAsksToKeepItsRecords()
    {
        using var app = launch("click Temporary in-memory");
        var store = find<LoaderScreen>(app).RecordStore!;
        store.OpenStore("save", true);
        store.AddRecord("save", [1, 2, 3]);

        string kill = app.Run("key Shift+F9", "wait 300");
        Assert.Contains("Kill MIDlet and quit?", kill);
        Assert.Contains("This may leave external resources (records, file system, sockets, etc.) in undefined state.", kill);
        app.Run("click Cancel", "wait 300", "key Control+Escape");
        waitFor(app, "Apply detached RMS?");
        string after = app.Run("click Overwrite stored", "wait 300");

        Assert.Contains("MenuScreen", after);
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(app.Dir, "data", "rms"), "*", SearchOption.AllDirectories));
    }

    [Fact]
    public void HiddenUiIsShownAgainFromUiSettings()
    {
        using var app = launch();
        var runner = find<RunnerScreen>(app);
#if DEBUG
        // A non-optimized build is flagged in the bar.
        Assert.Contains("(tooltip: Non-optimized (debug) emulator build)", app.Run("wait 10"));
#endif
        Assert.Contains("Timeline", app.Run("key Control+T", "wait 300"));
        // The display keeps clear of the bar and the opened panel from the start.
        var padding = ((Container<MIDletDisplayContainer>)find<MIDletDisplayContainer>(app).Parent!).Padding;
        Assert.Equal(runner.GetPaddingForDisplay(), padding);
        Assert.True(padding.Top == 40 && padding.Bottom > 0, padding.ToString());

        string hidden = app.Run("key Escape", "wait 600", "key Control+U", "wait 300");
        Assert.False(runner.UiVisible);
        Assert.Contains("UI is hidden.", hidden);

        app.Run("click Show UI", "wait 300");
        Assert.True(runner.UiVisible);
        Assert.DoesNotContain("Timeline", app.Run("key Control+T", "wait 300"));
    }

    [Fact]
    public void CanvasScreenshotIsSavedAndLcduiScreensAreRefused()
    {
        using var app = launch();
        paint(app);
        app.Run("key Control+S", "wait 100");
        Assert.Single(Directory.GetFiles(dataFolder(app, "screenshots"), "*.png"));

        show<Form>(app);
        Assert.Contains("Taking screenshots of LCDUI screens is not supported!", app.Run("key Control+S", "wait 100"));
    }

    [Fact]
    public void SnapshotWaitsForHeldKeysAndWritesItsStreams()
    {
        using var app = launch();
        paint(app);
        app.Host.Root.PressKey(InputKey.Up);
        string held = app.Run("wait 50", "click Save MIDlet state", "wait 100");
        app.Host.Root.ReleaseKey(InputKey.Up);
        Assert.Contains("Some kind of tracker is in active state. Release all keys and touches before taking a snapshot.", held);
        Assert.Empty(Directory.GetDirectories(dataFolder(app, "snapshots")));

        app.Run("wait 50", "key F7", "wait 100");
        string folder = Directory.GetDirectories(dataFolder(app, "snapshots")).Single();
        Assert.Equal(["callbacks.json", "display.zip", "icon.png", "info.json", "jvm.zip", "media.bin", "rms.mlrs", "skia.zip"],
            Directory.GetFiles(folder).Select(Path.GetFileName).Order());
        // The 240x320 canvas shrinks to fit 128x128.
        var icon = SixLabors.ImageSharp.Image.Identify(Path.Combine(folder, "icon.png"));
        Assert.Equal((96, 128), (icon.Width, icon.Height));
        Assert.Contains("Unnamed at", app.Run("key F8", "wait 300"));
    }

    [Fact]
    public void SnapshotsAreRenamedAndDeletedFromTheirContextMenu()
    {
        using var app = launch();
        Assert.Contains("This midlet has no snapshots. Save one first.", app.Run("key F8", "wait 100"));
        app.Run("key F7", "wait 100", "key F7", "wait 100", "key F8", "wait 300");

        string taken = app.Run("rclick (2)", "wait 300", "click Rename", "wait 300", "key BackSpace", "key BackSpace", "key BackSpace", "key BackSpace", "click Rename", "wait 300");
        Assert.Contains("Such file already exists. Choose another name.", taken);
        // Snapshots of a real-time run hold no timeline; loading only it leaves the run as it is.
        app.Run("rclick (2)", "wait 300", "click Load only timeline", "wait 300");
        // A character a folder name can't hold is stored as '_', and the entry keeps the stored name, so it loads.
        Assert.Contains("(2)_Apple", app.Run("rclick (2)", "wait 300", "click Rename", "wait 300", "type /Apple", "click Rename", "wait 300"));
        Assert.DoesNotContain("(2)_Apple", app.Run("click (2)_Apple", "wait 300"));
        string deleted = app.Run("key F8", "wait 300", "rclick (2)_Apple", "wait 300", "click Delete", "wait 300");

        Assert.DoesNotContain("(2)", deleted);
        Assert.Contains("Storage-based", deleted);
        Assert.Single(Directory.GetDirectories(dataFolder(app, "snapshots")));
    }
}
