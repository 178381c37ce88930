/*
 * Tests saving and loading MIDlet state in two ways. One test uses the whole app and the runner
 * bar; the others use Runtime, which builds the runner's parts by hand on a headless host so that
 * SnapshotManager, JvmWrapper and StorageRms can be driven directly. Those checks cover a load
 * restoring the cycle count and record stores, resuming a running JVM, a snapshot of another
 * screen size being refused, and a failed write leaving the JVM running. The last tests cover the
 * callback queue's snapshot round trip and the numbering of snapshot names.
 */
using MahoLator.Game.Audio;
using MahoLator.Game.EventsV2;
using MahoLator.Game.EventsV2.Callbacks;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Lcdui;
using MahoLator.Game.Graphics.Toasts;
using MahoLator.Game.Input;
using MahoLator.Game.Models;
using MahoLator.Game.Toolkits.Display;
using MahoLator.Game.Toolkits.Media;
using MahoLator.Game.Toolkits.Rms;
using MahoLator.Game.Toolkits.Skia;
using MahoLator.Game.Toolkits.System;
using MahoLator.Game.Ui.Runner;
using MahoLator.Game.Ui.Runner.Default;
using MahoLator.Game.Ui.Runner.Snapshots;
using MahoLator.Game.Utils;
using MahoTrans;
using MahoTrans.Runtime;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Platform;
using Xunit;

namespace MahoLator.Game.Tests;

public class SnapshotTests
{
    /// <summary>
    /// The runner's pieces as LoaderScreen wires them, around a loaded display on a headless host.
    /// </summary>
    private sealed class Runtime : IDisposable
    {
        public readonly HeadlessGameHost Host = new();
        public readonly RuntimeMIDletInfo Midlet = new() { JarSHA1 = "5a17", Vendor = "Tests", MIDletName = "Snap" };
        public readonly StorageRms Rms;
        public readonly JvmWrapper Jvm;
        public readonly SnapshotManager Snapshots = new();
        /// <summary>
        /// The screen size shared by the display, the display manager and the dependency cache; a
        /// test changes it to make a taken snapshot no longer match.
        /// </summary>
        public readonly Bindable<Vector2I> Size = new(new Vector2I(240, 320));

        public Runtime()
        {
            var size = Size;
            var router = new EventRouterV2(Midlet);
            var skia = new SkiaImageToolkit(Midlet.CreateFonts(), Midlet.SoftKeysPanelHeight.Value);
            var display = new DrawableDisplay { FullscreenSize = { BindTarget = size } };
            var displayManager = new DisplayManager(display, skia, size);
            // The router and the display manager each hold the other; the manager's link back to
            // the router is set further down.
            router.SetDisplay(displayManager);
            var media = new BassMediaToolkit(new MMAPIAudioStore(Host.AudioManager, Host.AudioManager.TrackMixer), null!);
            Rms = new StorageRms(Host, Midlet);
            var toolkit = new ToolkitCollection(new RealSystem(), Midlet.CreateClock(), skia, skia, displayManager, Rms, media);
            // The JVM can only be made once the toolkit collection exists, so it is handed to the
            // router and the media toolkit afterwards through setters.
            var jvm = new JvmState(toolkit, Midlet.CreateManner());
            Jvm = new JvmWrapper(jvm);
            router.SetJvm(jvm);
            media.Jvm = jvm;
            media.Router = router;
            displayManager.Router = router;

            // A child container over the host's dependencies holds every part the runner uses, and
            // TestGame hands it to its children.
            var deps = new DependencyContainer(Host.Dependencies);
            deps.CacheAs(Jvm);
            deps.CacheAs(router);
            deps.CacheAs(toolkit);
            deps.CacheAs(displayManager);
            deps.CacheAs(Midlet);
            deps.CacheAs(new MLConfig(Host.Storage));
            deps.CacheAs(new MIDletKeyboardLayout(Guid.NewGuid(), "Test"));
            deps.CacheAs<IBindable<Vector2I>>(size);
            // A runner screen with its own display is cached so that anything resolving
            // RunnerScreen finds one.
            deps.CacheAs<RunnerScreen>(new DefaultRunnerScreen(Jvm, new DrawableDisplay(), false));
            var toasts = new ToastsContainer();
            deps.CacheAs<IToastsContainer>(toasts);
            var screenshots = new ScreenshotManager();
            deps.CacheAs(screenshots);
            // SetUp loads the game with the display and toasts as children, so they resolve their
            // dependencies from deps.
            Host.SetUp(new TestGame(deps) { Children = [display, toasts] });
            // The screenshot manager and the snapshot manager are not children of the game, so
            // their dependencies are injected by hand once the container is complete.
            deps.Inject(screenshots);
            deps.Inject(Snapshots);
        }

        public void Dispose()
        {
            // The JVM is stopped before the host is disposed, so no more cycles run once the host
            // is gone.
            Jvm.StopBlocking();
            Host.Dispose();
        }
    }

    private sealed class TestGame(DependencyContainer deps) : osu.Framework.Game
    {
        /// <summary>
        /// Returns the prepared container in place of the game's own, so the children resolve the
        /// runner's parts.
        /// </summary>
        protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent) => deps;
    }

    [Fact]
    public void SnapshotSavedFromRunnerBarIsListedAndLoads()
    {
        using var app = new AppHarness();
        string jar = app.MakeJar("snap.jar", "MIDlet-1: Snap, , test.Main\nMIDlet-Name: Snap\nMIDlet-Vendor: Tests\nMIDlet-Version: 1.0", "test.Main");
        // A known JAR dropped again launches at once.
        app.Run($"drop {jar}", "wait 500", "key Escape", "wait 500", $"drop {jar}");
        // The loader works on a thread of its own, in real time.
        for (var i = 0; i < 100 && !app.Run("wait 50").Contains("DefaultRunnerScreen"); i++)
            Thread.Sleep(50);

        // The state saved here has no name, so it is listed as Unnamed at plus a time, which the
        // load list shows.
        app.Run("click Save MIDlet state", "wait 200");
        string list = app.Run("click Load MIDlet state", "wait 200");
        string after = app.Run("click Load latest", "wait 200");

        Assert.Contains("Unnamed at", list);
        // Once Load latest has run, the dump no longer shows the listed name.
        Assert.DoesNotContain("Unnamed at", after);
        // Exactly one snapshot folder exists anywhere under the MIDlet data.
        Assert.Single(Directory.GetDirectories(Path.Combine(app.Dir, "data", "midlets"), "Unnamed at*", SearchOption.AllDirectories));
    }

    [Fact]
    public void SnapshotInStorageLoadsBackCycleAndRecords()
    {
        using var rt = new Runtime();
        // Before the snapshot the store holds a single record of three bytes.
        rt.Rms.OpenStore("save", true);
        rt.Rms.AddRecord("save", new byte[] { 1, 2, 3 });
        // Three steps move the cycle count away from its start, so its restoration can be seen.
        for (var i = 0; i < 3; i++)
            rt.Jvm.Step();
        var cycle = rt.Jvm.Jvm.CycleNumber;

        Assert.True(rt.Snapshots.TakeSnapshotToStorage());

        // After the snapshot the JVM steps on, the store gains a second record and record 1 is
        // overwritten; the load has to undo all three.
        rt.Jvm.Step();
        rt.Rms.AddRecord("save", new byte[] { 9 });
        rt.Rms.SetRecord("save", 1, new byte[] { 7 });
        // Exactly one snapshot is listed, and its name is what the load uses.
        var (name, _) = Assert.Single(rt.Snapshots.GetSnapshots());
        rt.Snapshots.LoadSnapshotFromStorage(name, false);

        Assert.Equal(cycle, rt.Jvm.Jvm.CycleNumber);
        Assert.Equal(new byte[] { 1, 2, 3 }, rt.Rms.GetRecord("save", 1));
        // Only the original record is left.
        Assert.Equal(1, rt.Rms.GetCount("save"));
    }

    [Fact]
    public void LoadingRunningJvmResumesItAndInvalidatesViews()
    {
        using var rt = new Runtime();
        Assert.True(rt.Snapshots.TakeSnapshotToStorage());
        var invalidations = 0;
        // Counts changes of the invalidate flag during the load.
        rt.Jvm.InvalidateFlag.ValueChanged += _ => invalidations++;

        // The JVM is already running when the load begins.
        rt.Jvm.RunUnmanaged();
        rt.Snapshots.LoadSnapshotFromStorage(rt.Snapshots.GetSnapshots()[0].Item1, false);

        // The load changes the flag exactly once and leaves the JVM running again.
        Assert.Equal(1, invalidations);
        Assert.True(rt.Jvm.JvmRunning.Value);
    }

    [Fact]
    public void FailedSnapshotWriteLeavesRunningJvmRunning()
    {
        using var rt = new Runtime();
        // The snapshot is written into its own folder named failed.
        var folder = rt.Host.Storage.GetStorageForDirectory("failed");
        // A folder in the place of the media stream's file makes its write fail.
        Directory.CreateDirectory(folder.GetFullPath("media.bin"));
        rt.Jvm.RunUnmanaged();

        // TakeSnapshot lets the write error escape, and the JVM is still running afterwards.
        Assert.ThrowsAny<Exception>(() => rt.Snapshots.TakeSnapshot(new StorageSnapshot(folder)));
        Assert.True(rt.Jvm.JvmRunning.Value);
    }

    [Fact]
    public void SnapshotOfAnotherScreenSizeIsRefused()
    {
        using var rt = new Runtime();
        Assert.True(rt.Snapshots.TakeSnapshotToStorage());
        rt.Jvm.Step();
        // The size changes after the snapshot, so loading it has to be refused.
        rt.Size.Value = new Vector2I(320, 240);

        rt.Snapshots.LoadSnapshotFromStorage(rt.Snapshots.GetSnapshots()[0].Item1, false);

        // One Step adds 1024 cycles here, so a count still at 1024 shows that the refused load
        // changed nothing.
        Assert.Equal(1024, rt.Jvm.Jvm.CycleNumber);
    }

    [Fact]
    public void StepWhileStopsWhenPredicateSaysSo()
    {
        using var rt = new Runtime();
        // StepWhile runs in the background and stops at exactly 5 * 1024 cycles; SpinUntil waits
        // up to 5 s for it to stop.
        rt.Jvm.StepWhile(jvm => jvm.CycleNumber < 5 * 1024);
        SpinWait.SpinUntil(() => !rt.Jvm.JvmRunning.Value, 5000);

        Assert.Equal(5 * 1024, rt.Jvm.Jvm.CycleNumber);
    }

    [Fact]
    public void StopBlockingFreezesCycles()
    {
        using var rt = new Runtime();
        rt.Jvm.RunUnmanaged();
        // Waits until at least one cycle has run before stopping.
        SpinWait.SpinUntil(() => rt.Jvm.Jvm.CycleNumber > 0, 5000);
        rt.Jvm.StopBlocking();
        var cycle = rt.Jvm.Jvm.CycleNumber;
        // The short sleep would give a loop still running time to move the count; the count has to
        // stay the same.
        Thread.Sleep(20);

        Assert.False(rt.Jvm.JvmRunning.Value);
        Assert.Equal(cycle, rt.Jvm.Jvm.CycleNumber);
    }

    [Fact]
    public void PendingCallbacksSurviveSnapshotWithTheirTypes()
    {
        var queue = new CallbackQueue();
        // Queues a pending screen resize. Restoring its snapshot into a new queue and snapshotting
        // again must give the same JSON, and that JSON must carry the callback's type name so the
        // callback comes back as a ScreenResize.
        queue.Schedule(new ScreenResize(7, 240, 300));
        var restored = new CallbackQueue();
        restored.RestoreSnapshot(queue.TakeSnapshot());

        var json = System.Text.Encoding.UTF8.GetString(restored.TakeSnapshot());
        Assert.Equal(System.Text.Encoding.UTF8.GetString(queue.TakeSnapshot()), json);
        Assert.Contains(nameof(ScreenResize), json);
    }

    [Fact]
    public void TakenSnapshotNamesGetNumbered()
    {
        // A free base name is used as is; otherwise a number is added. Here the lower-case
        // "unnamed (2)" is matched too, so the result is "Unnamed (3)".
        Assert.Equal("Unnamed", NamingUtils.GetNextBestName(["Other"], "Unnamed"));
        Assert.Equal("Unnamed (3)", NamingUtils.GetNextBestName(["Unnamed", "unnamed (2)"], "Unnamed"));
    }
}
