/*
 * Hosts a running MIDlet. The constructor builds the drawable tree: the MIDlet display sits under
 * a menu bar, bottom and side panels and a layer for floating windows, and the JVM wrapper and
 * helper managers are cached for child drawables. After dependency loading, LoadComplete ties
 * window-title updates to the screen name and the JVM's running state, then calls the subclass's
 * Run; Setup, which needs the screen to be loaded, starts the MIDlet's startup thread inside the
 * JVM. Each frame, Update keeps the display padded around the panels unless ToggleUi is animating
 * them away. JVM crashes are run on the update thread and passed to the loader screen, and
 * disposal stops a JVM that is still running.
 */
using System;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Menu;
using MahoLator.Game.Graphics.Lcdui;
using MahoLator.Game.Input;
using MahoLator.Game.IO;
using MahoLator.Game.Models;
using MahoLator.Game.Toolkits.System;
using MahoLator.Game.Ui.Loader;
using MahoLator.Game.Ui.Runner.Components;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Transforms;
using osu.Framework.Logging;
using osu.Framework.Platform;
using osu.Framework.Screens;
using osuTK;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using System.IO;
using MahoTrans;
using MahoTrans.Loader;
using MahoTrans.Runtime;
using javax.microedition.ams.lifecycle;

namespace MahoLator.Game.Ui.Runner;

/// <summary>
/// Cached, so descendants can resolve the screen that hosts them.
/// </summary>
[Cached]
public abstract class RunnerScreen : Screen
{
    [Resolved]
    private LoaderScreen loaderScreen { get; set; } = null!;

    [Cached]
    private readonly Bindable<DisplayRotation> rotation = new();

    /// <summary>
    /// Cached, so panels and windows below can resolve the JVM wrapper; the private setter means
    /// only this class can replace it.
    /// </summary>
    [Cached]
    public JvmWrapper Jvm { get; private set; }

    public bool UiVisible { get; private set; } = true;

    /// <summary>
    /// Wall-clock ticks (100 ns DateTime units) of the latest flush; zero means no flush has been
    /// seen yet.
    /// </summary>
    public long LastFlushRtTicks { get; private set; }

    /// <summary>
    /// Ticks between the two most recent flushes; it stays zero until the second flush.
    /// </summary>
    public long LastFrameDuration { get; private set; }

    /// <summary>
    /// JVM cycle counter sampled at the latest flush, set from the second flush on.
    /// </summary>
    public long LastFlushJvmCycles { get; private set; }

    /// <summary>
    /// Stays -1 until a subclass records the cycle count of the first flush.
    /// </summary>
    public long FirstFlushJvmCycles { get; protected set; } = -1;

    /// <summary>
    /// The first call only stores the timestamp, so a frame duration exists only once there are two
    /// flushes to measure between. Example: flushes at ticks 1,000,000 and 1,166,667 give
    /// LastFrameDuration 166,667, about 16.7 ms.
    /// </summary>
    public virtual void NofifyFlush()
    {
        var now = DateTime.Now.Ticks;
        if (LastFlushRtTicks == 0)
        {
            LastFlushRtTicks = now;
            return;
        }

        LastFrameDuration = now - LastFlushRtTicks;
        LastFlushRtTicks = now;
        LastFlushJvmCycles = Jvm.Jvm.CycleNumber;
    }

    /// <summary>
    /// Name of the MIDlet's current screen, shown in the window title; TriggerChange is used to
    /// refresh the title even when the value has not changed.
    /// </summary>
    public readonly Bindable<string> ScreenName = new();

    [Resolved]
    private GameHost host { get; set; } = null!;

    [Resolved]
    private MahoLatorGameBase game { get; set; } = null!;

    [Resolved]
    private LocalImagesStore localImagesStore { get; set; } = null!;

    [Resolved]
    private JarPackage jarPackage { get; set; } = null!;

    [Resolved]
    private RuntimeMIDletInfo midletInfo { get; set; } = null!;

    /// <summary>
    /// Cached for descendants; load injects this screen's dependencies into the snapshot and
    /// screenshot managers by hand.
    /// </summary>
    [Cached]
    protected readonly SnapshotManager SnapshotManager = new();

    [Cached]
    private readonly ScreenshotManager screenshotManager = new();

    [Cached(Type = typeof(PanelsManager))]
    protected readonly PanelsManager PanelsManager;

    [Cached]
    private readonly StdoutManager stdout = new();

    /// <summary>
    /// Holds the MIDlet display; its padding shrinks the display so the menu bar and panels don't
    /// cover it.
    /// </summary>
    private readonly Container<MIDletDisplayContainer> displayContainer;
    /// <summary>
    /// Everything ToggleUi hides together: the bottom panels, the side panels and the windows.
    /// </summary>
    private readonly Drawable uiContainer;

    [Cached]
    private readonly BottomPanelsContainer bottomPanelsContainer;

    [Cached]
    private readonly SidePanelsContainer sidePanelsContainer;

    // The screen starts with the UI shown, so the padding follows the panels from the start.
    private bool doPaddingsSync = true;

    private readonly RunnerMenuBarBase runnerBar;

    /// <summary>
    /// Bound copy of the wrapper's running flag, taken in load, that LoadComplete subscribes to.
    /// </summary>
    private IBindable<bool> jvmRunning = null!;

    private readonly Container<RunnerWindowBase> windowsContainer;

    protected RunnerScreen(JvmWrapper jvm, DrawableDisplay display)
    {
        Jvm = jvm;
        // Scheduled, so OnJvmException runs on this screen's update thread.
        Jvm.OnCrash += e => Schedule(OnJvmException, e);

        // Both come from overridable factories and must exist before the tree below uses them.
        runnerBar = CreateMenuBar();
        PanelsManager = CreatePanelsManager();

        // Child order sets draw order: panels manager, then the display, then the UI layers. The
        // menu bar is added before the UI container and a proxy of it after, so the bar is drawn
        // above the panels and windows.
        InternalChild = new RunnerKeyBindings
        {
            Child = new GlobalKeyBindings(true)
            {
                Children = new Drawable[]
                {
                    PanelsManager,
                    displayContainer = new Container<MIDletDisplayContainer>
                    {
                        Name = "MIDlet screen",
                        RelativeSizeAxes = Axes.Both,
                        Child = new MIDletDisplayContainer
                        {
                            Child = display
                        }
                    },
                    new BelleContextMenuContainer
                    {
                        RelativeSizeAxes = Axes.Both,
                        Child = new MLPopoverContainer
                        {
                            RelativeSizeAxes = Axes.Both,
                            Children = new Drawable[]
                            {
                                runnerBar,
                                uiContainer = new Container
                                {
                                    Name = "Emulator UI",
                                    RelativeSizeAxes = Axes.Both,
                                    Children = new Drawable[]
                                    {
                                        bottomPanelsContainer = new BottomPanelsContainer(),
                                        sidePanelsContainer = new SidePanelsContainer(),
                                        windowsContainer = new Container<RunnerWindowBase>
                                        {
                                            RelativeSizeAxes = Axes.Both,
                                            Padding = new MarginPadding
                                            {
                                                Top = RunnerMenuBarBase.HEIGHT
                                            }
                                        }
                                    }
                                },
                                runnerBar.CreateProxy()
                            }
                        }
                    }
                }
            }
        };
    }

    protected abstract RunnerMenuBarBase CreateMenuBar();

    /// <summary>
    /// Override to supply a derived manager; it is still cached under the base PanelsManager type.
    /// </summary>
    protected virtual PanelsManager CreatePanelsManager()
    {
        return new PanelsManager();
    }

    /// <summary>
    /// Side panels are re-padded every frame to fit between the menu bar and the current height of
    /// the bottom panels. Display padding is recomputed only while syncing is on, because ToggleUi
    /// switches it off so this frame loop doesn't overwrite its padding transform.
    /// </summary>
    protected override void Update()
    {
        sidePanelsContainer.Padding = new MarginPadding
        {
            Top = RunnerMenuBarBase.HEIGHT,
            Bottom = BottomPanelsHeight
        };

        if (doPaddingsSync)
        {
            displayContainer.Padding = GetPaddingForDisplay();
        }
    }

    public void OpenWindow(RunnerWindowBase window)
    {
        windowsContainer.Add(window);
    }

    /// <summary>
    /// The side container's Left and Right are used as fractions of this screen's width: Left 0.2
    /// at DrawWidth 1000 gives 200 px of left padding. Top clears the menu bar and Bottom clears
    /// the bottom panels.
    /// </summary>
    public MarginPadding GetPaddingForDisplay()
    {
        var left = sidePanelsContainer.Left * DrawWidth;
        var right = sidePanelsContainer.Right * DrawWidth;
        return new MarginPadding
        {
            Top = RunnerMenuBarBase.HEIGHT,
            Bottom = BottomPanelsHeight,
            Left = left,
            Right = right
        };
    }

    public float BottomPanelsHeight => bottomPanelsContainer.PanelsHeight;

    /// <returns>The state after toggle</returns>
    public bool ToggleUi()
    {
        // When hiding, syncing stops first so Update doesn't fight the padding transform. Pending
        // transforms from an earlier toggle are cleared so they can't finish on top of the new
        // animation.
        if (UiVisible)
        {
            doPaddingsSync = false;
            uiContainer.ClearTransforms();
            displayContainer.ClearTransforms();
            runnerBar.ClearTransforms();

            runnerBar.MoveToY(-RunnerMenuBarBase.HEIGHT, 500, Easing.OutQuint);
            // The panels are scaled to zero only after the 500 ms fade ends, so they stay visible
            // while fading.
            uiContainer.FadeOut(500, Easing.OutQuint).Then().OnComplete(_ =>
            {
                bottomPanelsContainer.Scale = new Vector2(0);
                sidePanelsContainer.Scale = new Vector2(0);
            });
            // Display padding animates to zero, so the display fills the screen.
            displayContainer.TransformTo(nameof(displayContainer.Padding), new MarginPadding(), 500, Easing.OutQuint);
        }
        else
        {
            uiContainer.ClearTransforms();
            runnerBar.ClearTransforms();

            // Panels return to full scale before the fade-in so they show during it.
            bottomPanelsContainer.Scale = new Vector2(1);
            sidePanelsContainer.Scale = new Vector2(1);

            uiContainer.FadeIn(200, Easing.OutQuint);
            runnerBar.MoveToY(0, 200, Easing.OutQuint);

            // The padding target is computed once, at the start. Syncing resumes after the 200 ms
            // transform, and from then on Update tracks panel changes again.
            displayContainer.TransformTo(nameof(displayContainer.Padding), GetPaddingForDisplay(), 200, Easing.OutQuint).Then()
                .Schedule(r => r.doPaddingsSync = true, this);
        }

        UiVisible = !UiVisible;
        return UiVisible;
    }

    /// <summary>
    /// Bytes the MIDlet prints to stdout go to the stdout manager; the cast throws if the toolkit's
    /// system is not a RealSystem. The two managers are not drawables, so their [Resolved] members
    /// are filled by injecting them from this screen's dependencies.
    /// </summary>
    [BackgroundDependencyLoader]
    private void load(ToolkitCollection toolkit)
    {
        ((RealSystem)toolkit.System).OnStdoutPrint += stdout.OnNewByte;
        jvmRunning = Jvm.JvmRunning.GetBoundCopy();
        Dependencies.Inject(screenshotManager);
        Dependencies.Inject(SnapshotManager);
    }

    public abstract void Run();

    /// <summary>
    /// Sealed to keep this order: handlers first, then Run, then a forced title refresh. A change
    /// in the JVM's running state re-triggers ScreenName, so the title's suspended suffix follows
    /// it.
    /// </summary>
    protected sealed override void LoadComplete()
    {
        jvmRunning.ValueChanged += _ => ScreenName.TriggerChange();
        ScreenName.BindValueChanged(UpdateWindowTitle);

        Run();

        ScreenName.TriggerChange();
    }

    /// <summary>
    /// Throws if the screen is not loaded yet. Inside a JvmContext it initialises the JVM's queue
    /// and allocates the startup thread with the JAR manifest and the class name in slash form
    /// (a.b.Main becomes a/b/Main), then starts it. The toolkit clock is initialised after the
    /// context is left.
    /// </summary>
    protected void Setup()
    {
        if (!IsLoaded)
        {
            throw new InvalidOperationException();
        }

        var jvm = Jvm.Jvm;
        using (new JvmContext(jvm))
        {
            jvm.InitQueue();
            var midletClass = midletInfo.MIDletClass.Replace('.', '/');
            var startupThread = jvm.Allocate<StartupThread>();
            startupThread.Manifest = jarPackage.Manifest;
            startupThread.MidletClassName = midletClass;
            startupThread.start();
        }

        Jvm.Jvm.Toolkit.Clock.Init();
    }

    /// <summary>
    /// Stops the JVM with a blocking call. It then, on the update thread, pops two screens from the
    /// nearest ScreenStack (this one and the one under it) and disposes the JVM captured
    /// beforehand.
    /// </summary>
    public void ExitClean()
    {
        Jvm.StopBlocking();
        var jvm = Jvm.Jvm;
        Scheduler.Add(() =>
        {
            var parentStack = this.FindClosestParent<ScreenStack>();
            parentStack.Exit();
            parentStack.Exit();
            jvm.Dispose();
        });
    }

    /// <summary>
    /// Reports the crash to the loader screen, then leaves this screen.
    /// </summary>
    protected void OnJvmException(Exception ex)
    {
        loaderScreen.OnJvmCrash(ex);
        this.Exit();
    }

    /// <summary>
    /// Refreshes the title and window icon and enters high-refresh mode; OnExiting resets the icon
    /// and leaves that mode.
    /// </summary>
    public override void OnEntering(ScreenTransitionEvent e)
    {
        base.OnEntering(e);
        ScreenName.TriggerChange();
        UpdateIcon();

        game.EnterHighHzMode();
    }

    public override void OnResuming(ScreenTransitionEvent e)
    {
        base.OnResuming(e);
        ScreenName.TriggerChange();
    }

    public override bool OnExiting(ScreenExitEvent e)
    {
        game.ResetIcon();
        game.ExitHighHzMode();
        return base.OnExiting(e);
    }

    /// <summary>
    /// A JVM still running at disposal is stopped without waiting, and the stop is logged at
    /// verbose level.
    /// </summary>
    protected override void Dispose(bool isDisposing)
    {
        if (Jvm.JvmRunning.Value)
        {
            Jvm.StopUnmanaged();
            Logger.Log("JVM is killed due to screen exit.", LoggingTarget.Network, LogLevel.Verbose);
        }

        base.Dispose(isDisposing);
    }

    /// <summary>
    /// Returns early without a window or an icon stream. Icons over 128 px on either side are
    /// shrunk to fit 128×128 with aspect ratio kept, so 256×192 becomes 128×96. The result is then
    /// re-encoded as PNG for the window.
    /// </summary>
    public void UpdateIcon()
    {
        if (host.Window == null) return;
        using var stream = localImagesStore.GetMIDletStream(midletInfo);
        if (stream == null) return;
        using var img = Image.Load<Rgba32>(stream);
        if (img.Width > 128 || img.Height > 128)
        {
            img.Mutate(x => x.Resize(new ResizeOptions
            {
                Mode = ResizeMode.Max,
                Position = AnchorPositionMode.Center,
                Size = new Size(128, 128)
            }));
        }

        using var memoryStream = new MemoryStream();
        img.SaveAsPng(memoryStream);
        // Rewound, so the window reads the PNG from its start.
        memoryStream.Position = 0;
        host.Window.SetIconFromStream(memoryStream);
    }

    /// <summary>
    /// After the fixed prefix and the MIDlet's display name, the title adds " | " and the screen
    /// name if one is set, then " (suspended)" while the JVM is not running. For example, screen
    /// Menu on a stopped JVM ends with " | Menu (suspended)".
    /// </summary>
    public void UpdateWindowTitle(ValueChangedEvent<string> e)
    {
        var endStr = string.IsNullOrEmpty(e.NewValue) ? string.Empty : $" | {e.NewValue}";
        var suspendedStr = "";
        if (!Jvm.JvmRunning.Value)
        {
            suspendedStr = " (suspended)";
        }

        if (host.Window != null)
        {
            host.Window.Title = $"MahoLator | {midletInfo.DisplayableName.Value}{endStr}{suspendedStr}";
        }
    }
}
