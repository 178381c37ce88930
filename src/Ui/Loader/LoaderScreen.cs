/*
 * Loads a MIDlet JAR on a background thread, builds its toolkits and JVM, and then hands control
 * to a runner screen. After a short delay, LoadComplete starts loadMidlet on a dedicated thread.
 * That method loads any replay snapshot, then sets up the keyboard layout, display, media, logging
 * and record storage. It reads and hash-checks the JAR, imports and links classes, optionally
 * cross-compiles, and registers each built object in LocalDependencies. Progress updates and
 * failures are moved to the update thread with Schedule, and class-loading issues collect in the
 * log list through Log. runnerReady then starts the runner at once or first shows the issues;
 * failures are rendered by OnJvmCrash, and OnExiting releases media and may offer to keep a
 * detached record store.
 */
using MahoLator.Game.Audio;
using MahoLator.Game.EventsV2;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Lcdui;
using MahoLator.Game.IO;
using MahoLator.Game.Input;
using MahoLator.Game.Models;
using MahoLator.Game.Toolkits;
using MahoLator.Game.Toolkits.Display;
using MahoLator.Game.Toolkits.Loggers;
using MahoLator.Game.Toolkits.Media;
using MahoLator.Game.Toolkits.Rms;
using MahoLator.Game.Toolkits.Skia;
using MahoLator.Game.Toolkits.System;
using MahoLator.Game.Ui.Loader.Components;
using MahoLator.Game.Ui.Runner;
using MahoLator.Game.Ui.Runner.Default;
using MahoLator.Game.Ui.Runner.Rta;
using MahoTrans;
using MahoTrans.Abstractions;
using MahoTrans.Loader;
using MahoTrans.Runtime;
using MahoTrans.Runtime.Errors;
using MahoTrans.Runtime.Exceptions;
using MahoTrans.ToolkitImpls.Rms;
using MahoTrans.Utils;
using osu.Framework.Allocation;
using osu.Framework.Audio;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.Textures;
using osu.Framework.Localisation;
using osu.Framework.Logging;
using osu.Framework.Platform;
using osu.Framework.Screens;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace MahoLator.Game.Ui.Loader;

/// <summary>
/// Serves as its own load logger: the class loader and the toolkit collection both receive this
/// instance, so loading issues and link or compile progress come back through Log and the Report
/// methods.
/// </summary>
public class LoaderScreen : ScreenWithHeader, ILoadLogger, IToolkit
{
    /// <summary>
    /// The intent carries the per-run options read throughout loading (snapshot blob, attached
    /// record store, heap tracing, RTA mode, auto-run).
    /// </summary>
    private readonly MIDletIntent intent;
    private readonly RuntimeMIDletInfo midlet;

    protected override string Title => midlet.DisplayableName.Value;

    /// <summary>
    /// The framework injects these before load runs, so they are usable from load onwards,
    /// including from the loader thread.
    /// </summary>
    [Resolved]
    private IToastsContainer toasts { get; set; } = null!;
    [Resolved]
    private MLConfig config { get; set; } = null!;
    [Resolved]
    private AudioManager audioManager { get; set; } = null!;
    [Resolved]
    private IGlobalPerformer performer { get; set; } = null!;
    [Resolved]
    private MIDletManager midlets { get; set; } = null!;
    [Resolved]
    private IDialogContainer dialogs { get; set; } = null!;
    [Resolved]
    private Clipboard clipboard { get; set; } = null!;
    [Resolved]
    private MIDletLayoutsManager layouts { get; set; } = null!;

    /// <summary>
    /// Assigned partway through loadMidlet, so it is still null if loading fails earlier; OnExiting
    /// checks for that.
    /// </summary>
    public StorageRms StorageRms { get; private set; } = null!;

    /// <summary>
    /// Set only at the very end of a successful load; runRunner refuses to push while this is still
    /// null.
    /// </summary>
    private RunnerScreen? runner;
    private HeapLogger? heapDebugger;
    private BassMediaToolkit? media;
    private ToolkitCollection? toolkit;

    /// <summary>
    /// Filled by loadMidlet with the display, media, logger, JAR, router, toolkit and this screen,
    /// so drawables and screens that resolve through this container after loading can find them.
    /// </summary>
    protected DependencyContainer LocalDependencies = null!;

    /// <summary>
    /// Wrapping the base container keeps every parent dependency visible while letting this screen
    /// add its own on top.
    /// </summary>
    protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent) => LocalDependencies = new DependencyContainer(base.CreateChildDependencies(parent));

    public bool Started { get; private set; }

    /// <summary>
    /// Null until loadMidlet has built the toolkit collection.
    /// </summary>
    public IRecordStore? RecordStore
    {
        get => toolkit?.RecordStore;
    }

    /// <summary>
    /// Snapshot of all previously stored data.
    /// </summary>
    public ISnapshotableRecordStore RecordStoreOnStart { get; private set; } = null!;

    public EventRouterV2 Router { get; private set; } = null!;

    private Container topBar = null!;
    /// <summary>
    /// Built in the constructor rather than in load, so the success path, the crash path and the
    /// hash-mismatch path can each replace its content.
    /// </summary>
    private readonly Container bottomButtonsArea = new Container()
    {
        RelativeSizeAxes = Axes.X,
        Height = 40,
        Anchor = Anchor.BottomLeft,
        Origin = Anchor.BottomLeft,
    };
    private MLScrollContainer infoScroll = null!;
    private ProgressDisplay? progress;
    private ProgressList? progressList;
    /// <summary>
    /// Appended to from the loader thread through Log; runnerReady filters and deduplicates it
    /// before showing it.
    /// </summary>
    private List<LogMsg> log = new();

    public LoaderScreen(MIDletIntent intent)
    {
        this.intent = intent;
        this.midlet = intent.MIDlet;
    }

    /// <summary>
    /// The scroll area is padded 50 at the top and bottom so it sits between the 40-high top bar
    /// and the 40-high button area. The six progress-list names are indexed 0 to 5, matching the
    /// SetCurrentTask calls in loadMidlet.
    /// </summary>
    [BackgroundDependencyLoader]
    private void load()
    {
        Content.Children = new Drawable[]
        {
            new MIDletIcon(midlet)
            {
                Width = 40,
                Height = 40,
            },
            topBar = new Container()
            {
                RelativeSizeAxes = Axes.X,
                Padding = new MarginPadding { Left = 50 },
                Height = 40,
                Child = new SpriteText()
                {
                    Y = 10,
                    Text = midlet.MIDletName + ", SHA1: " + midlet.JarSHA1,
                },
            },
            new Container()
            {
                RelativeSizeAxes = Axes.Both,
                Padding = new MarginPadding { Vertical = 50 },
                Children = new Drawable[]
                {
                    infoScroll = new MLScrollContainer()
                    {
                        RelativeSizeAxes = Axes.Both,
                    },
                    progress = new ProgressDisplay
                    {
                        Width = 0.6f,
                        RelativePositionAxes = Axes.X,
                        X = 0.1f,
                    },
                    progressList = new ProgressList("Subsystems", "Reading JAR", "JVM", "Linking", "Compilation", "Runtime")
                    {
                        Anchor = Anchor.CentreLeft,
                        Origin = Anchor.CentreLeft,
                        X = 10,
                    },
                },
            },
            bottomButtonsArea,
        };
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        // Loading runs on its own highest-priority thread so reading, linking and compiling do not
        // stall the update thread; the 50 ms delay lets the screen appear first.
        Scheduler.AddDelayed(() => new Thread(loadMidlet)
        {
            Name = "MIDlet loader",
            Priority = ThreadPriority.Highest,
        }.Start(), 50);
    }

    /// <summary>
    /// True = print all warnings if JAR is loaded without errors. It could be inconvenient.
    /// False = just run it.
    /// </summary>
    public virtual bool PrintErrors => true;

    /// <summary>
    /// Runs on the loader thread. Any exception from any step is caught below and handed to
    /// onLoaderFail on the update thread, so a failure in any subsystem ends in the crash view.
    /// </summary>
    private void loadMidlet()
    {
        try
        {
            progress.TaskText = default;
            progressList?.SetCurrentTask(0);

            Router = new EventRouterV2(midlet);

            // Handle snapshot load
            try
            {
                // A snapshot whose hash does not match only produces a toast and loading
                // continues. The JAR hash check further down instead throws, which fails the load.
                if (intent.TimelineBlob is not null)
                {
                    var infoWithRng = Router.LoadSnapshot(new MemoryStream(intent.TimelineBlob));
                    midlet.Apply(in infoWithRng);
                }
            }
            catch (HashMismatchException hme)
            {
                toasts.Push(ToastType.Error, $"Replay was recorded on another MIDlet - hash mismatch: {hme.OldHash} vs {hme.NewHash}");
            }
            catch (UncompatibleRunModeException)
            {
                // Intent was copied from another replay, this is ok
            }

            // Keyboard layout
            var layoutStatus = layouts.GetLayout(midlet.Layout.Value);
            // For any other status the requested layout was found, so no toast is shown; whichever
            // layout was returned is cached either way.
            switch (layoutStatus.Item2)
            {
                case MIDletLayoutsManager.LayoutGetStatus.ReturnedFirst:
                    toasts.Push(ToastType.Warning, $"Specified keyboard layout is not available. \"{layoutStatus.Item1.LayoutName}\" will be used.");
                    break;
                case MIDletLayoutsManager.LayoutGetStatus.ReturnedLocked:
                    toasts.Push(ToastType.Warning, $"Specified keyboard layout is not available. Read-only Nokia/SE default will be used.");
                    break;
            }
            LocalDependencies.CacheAs(layoutStatus.Item1);

            // Display
            var canvasSize = new Bindable<Vector2I>(new Vector2I(midlet.ScreenWidth.Value, midlet.ScreenHeight.Value));
            LocalDependencies.CacheAs<IBindable<Vector2I>>(canvasSize);
            var canvas = new DrawableDisplay()
            {
                FullscreenSize = { BindTarget = canvasSize },
            };

            // The same Skia toolkit object is passed twice to the toolkit collection below,
            // filling two toolkit roles.
            var skiaToolkit = new SkiaImageToolkit(midlet.CreateFonts(), midlet.SoftKeysPanelHeight.Value);
            LocalDependencies.CacheAs(skiaToolkit);

            var displayManager = new DisplayManager(canvas, skiaToolkit, canvasSize);
            LocalDependencies.CacheAs(displayManager);
            Router.SetDisplay(displayManager);

            // Passing this makes the class loader report its issues into the log list.
            var classLoader = new ClassLoader(this);

            // Media
            var clock = CreateClock(midlet);
            var mmapiStore = new MMAPIAudioStore(audioManager, audioManager.TrackMixer);
            media = new BassMediaToolkit(mmapiStore, midlet.StrictMode ? clock : null);
            LocalDependencies.CacheAs(media);
            // Only missing-library errors are absorbed there as toasts; any other exception
            // reaches this method's catch and fails the load.
            tryInitBassmidi();

            // Logging
            var logger = new MLLogger(config, midlet);
            LocalDependencies.CacheAs(logger);

            // Persistent storage
            StorageRms = new StorageRms(Host, midlet);

            var attachedRms = intent.RecordStore;
            // The "attached store or StorageRms" choice is repeated for the toolkit and the RTA
            // check below, so all three always refer to the same store.
            RecordStoreOnStart = (attachedRms ?? StorageRms).TakeSnapshot();

            // JAR
            setState("Reading JAR", 0, 4);
            progressList?.SetCurrentTask(1);
            // A missing JAR makes File.OpenRead throw FileNotFoundException, which onLoaderFail
            // turns into an exit plus a toast instead of the crash view.
            JarPackage jarPackage = classLoader.ReadJarFile(File.OpenRead(midlet.JarPath), false);
            LocalDependencies.CacheAs(jarPackage);

            // A mismatch leads through onLoaderFail to handleHashMismatch, which offers to adopt
            // the new hash.
            if (jarPackage.PackageSHA1 != midlet.JarSHA1)
                throw new HashMismatchException(midlet.JarSHA1, jarPackage.PackageSHA1);

            // JVM and native stuff
            setState("Initializing JVM", 1, 4);
            progressList?.SetCurrentTask(2);
            if (intent.HeapTracing)
            {
                heapDebugger = HeapLogger.Create(Host, midlet);
                toasts.Push(ToastType.Success, "Heap tracer attached");
            }

            // Heap tracing is attached only when requested; otherwise HeapDebugger stays null.
            toolkit = new ToolkitCollection(new RealSystem(), clock, skiaToolkit, skiaToolkit, displayManager, attachedRms ?? StorageRms, media)
            {
                Logger = logger,
                LoadLogger = this,
                HeapDebugger = heapDebugger,
            };
            var jvm = new JvmState(toolkit, midlet.CreateManner());
            midlet.ApplySettings(jvm);

            setState("Importing base library", 2, 4);
            jvm.AddMahoTransLibrary();
            setState("Importing guest application", 3, 4);
            jvm.AddJvmClasses(jarPackage, "MLGuest");

            // Linking
            progressList?.SetCurrentTask(3);
            // Linking must come after both the base library and the guest classes are added, since
            // it works on everything loaded so far.
            jvm.LinkAndLock();

            // Compilation
            progressList?.SetCurrentTask(4);
            // Cross-compilation is skipped in strict mode with a warning; in other modes it runs
            // only when the MIDlet selects CrossRoutines.
            if (midlet.Compilation.Value == CompilationMode.CrossRoutines)
            {
                if (midlet.StrictMode)
                {
                    toasts.Push(ToastType.Warning, "Cross-compiling in strict mode is not supported. It was skipped.");
                }
                else
                {
                    jvm.CrossCompileLoaded();
                }
            }

            // Run
            setState("Initializing runtime", 1, 0);
            progressList?.SetCurrentTask(5);
            // The JVM is wired into the router, the media toolkit and the display manager before
            // any runner exists, so events and audio can reach it once the runner starts it.
            var jvmWrap = new JvmWrapper(jvm);
            mmapiStore.JvmRunning.BindTo(jvmWrap.JvmRunning);
            Router.SetJvm(jvm);
            media.Jvm = jvm;
            media.Router = Router;
            displayManager.Router = Router;
            var amsCallbacks = new MLAMS(Router);

            // Cached only after everything is wired, so nothing resolved through these entries
            // sees a half-built object.
            LocalDependencies.CacheAs(Router);
            LocalDependencies.CacheAs(this);
            LocalDependencies.CacheAs(midlet);
            LocalDependencies.CacheAs(toolkit);

            toolkit.AmsCallbacks = amsCallbacks;
            if (intent.RtaMode)
            {
                // RTA mode requires a VirtualRms store and strict mode. Breaking either rule
                // throws here and ends in the generic crash view.
                if ((attachedRms ?? StorageRms) is not VirtualRms)
                    throw new InvalidOperationException("Unable to begin RTA with attached RMS.");
                if (!midlet.StrictMode)
                    throw new InvalidOperationException("Unable to begin RTA in non-strict mode.");

                // Run as runtime analysis
                runner = new RtaRunnerScreen(jvmWrap, canvas);
            }
            else
            {
                // Run in standard mode
                runner = new DefaultRunnerScreen(jvmWrap, canvas, intent.AutoJvmRun);
            }
            // A guest request to exit goes through the AMS callbacks to the chosen runner's clean
            // exit.
            amsCallbacks.OnExit = runner.ExitClean;

            progressList?.SetCurrentTask(6);
            // Queued on the screen's scheduler, so runnerReady runs on the update thread 50 ms
            // later, after the progress updates queued above.
            Scheduler.AddDelayed(runnerReady, 50);
        }
        catch (Exception e)
        {
            Schedule(() => onLoaderFail(e));
        }
    }

    /// <summary>
    /// Creates the clock for the MIDlet run.
    /// </summary>
    /// <param name="midlet">MIDlet that will be running.</param>
    public virtual Clock CreateClock(RuntimeMIDletInfo midlet)
    {
        return midlet.CreateClock();
    }

    /// <summary>
    /// Safe to call from the loader thread because all drawable changes are deferred with Schedule.
    /// Calls are ignored once runnerReady or onLoaderFail has removed the progress display.
    /// Example: done 2, total 4 gives a progress of 0.5 and the text "2 / 4".
    /// </summary>
    private void setState(string task, int done, int total)
    {
        Schedule(() =>
        {
            if (progress is null) return;

            progress.TaskText = task;

            if (total == 0)
            {
                progress.Progress = done;
                progress.ProgressText = default;
            }
            else
            {
                progress.Progress = done / (float)total;
                progress.ProgressText = $"{done} / {total}";
            }
        });
    }

    /// <summary>
    /// Any other exception type propagates to loadMidlet's catch and aborts loading.
    /// </summary>
    private void tryInitBassmidi()
    {
        try
        {
            MMAPIAudioStore.LoadBassMidi(config);
        }
        catch (DllNotFoundException e)
        {
            toasts.Push(ToastType.Error, e.Message);
            toasts.Push(ToastType.Warning, "BASSMIDI failed to initialize. Midi playback won't work.");
        }
        catch (FileNotFoundException e)
        {
            toasts.Push(ToastType.Error, e.Message);
            toasts.Push(ToastType.Warning, "BASSMIDI failed to initialize. Midi playback won't work.");
        }
    }

    /// <summary>
    /// Removes the progress UI, then filters the log: RemovedByJump entries are dropped and
    /// duplicates merged through LogMsg equality. With nothing left, or with PrintErrors off, the
    /// runner starts at once. Otherwise the issues are logged, counted and shown, and the user must
    /// press "Run anyway".
    /// </summary>
    private void runnerReady()
    {
        progress?.Expire();
        progress = null;
        progressList?.Expire();
        progressList = null;

        log.RemoveAll(x => x.Type == LoadIssueType.RemovedByJump);
        log = log.Distinct().ToList();

        if (log.Count == 0 || !PrintErrors)
        {
            runRunner();
            return;
        }

        Logger.Log("Class loading logs:");
        foreach (var c in log)
        {
            Logger.Log($"{c.Type}, {c.ClassName}: {c.Message}");
        }

        Header.Add(new Graphics.Belle.Buttons.BelleAppBarButton()
        {
            Text = "Copy all errors",
            Icon = FontAwesome.Regular.Clone,
            Action = copyLoaderLog,
        });

        // Each entry is counted under the one level it matches; entries at any other level appear
        // in none of the three counts.
        int errors = log.Count(x => x.Level == MTLogLevel.Fail);
        int warnings = log.Count(x => x.Level == MTLogLevel.Warn);
        int hints = log.Count(x => x.Level == MTLogLevel.Inform);
        topBar.Add(new IssuesCounter(errors, warnings, hints));

        bottomButtonsArea.Child = new OkBelleButton()
        {
            RelativeSizeAxes = Axes.Both,
            Text = "Run anyway",
            Action = runRunner,
        };

        infoScroll.Child = new LoadLogGrid(log);
    }

    /// <summary>
    /// Started becomes true only after a successful push.
    /// </summary>
    private void runRunner()
    {
        if (runner is null)
            throw new InvalidOperationException("Runner is still not ready");

        this.Push(runner);
        Started = true;
    }

    /// <summary>
    /// Releases the heap tracer and media on every exit, including after a failed load. Then it
    /// decides whether to offer saving the record store: there is no offer in RTA mode, when
    /// loading never built the toolkit or StorageRms, or when the run used StorageRms directly.
    /// </summary>
    public override bool OnExiting(ScreenExitEvent e)
    {
        heapDebugger?.Dispose();

        media?.Unbind();
        media?.Store.Dispose();

        if (intent.RtaMode || toolkit is null || StorageRms is null || toolkit.RecordStore is StorageRms)
        {
            return base.OnExiting(e);
        }

        // This run used a detached record store. Ask whether to keep it.
        if (toolkit.RecordStore is ISnapshotableRecordStore srs)
        {
            // The dialog is pushed while the exit continues. Choosing yes writes the detached
            // store over stored data, using a VirtualRms directly and snapshotting any other
            // snapshotable store.
            dialogs.PushYesNo(
                "Apply detached RMS?",
                "This MIDlet run used detached record store. For example, it could have happened due to snapshot load. Do you want to save it? Previously stored data will be lost.",
                () => StorageRms.Apply(srs as VirtualRms ?? srs.TakeSnapshot()),
                "Overwrite stored", "Discard");
        }

        return base.OnExiting(e);
    }

    /// <summary>
    /// A missing JAR closes the screen with a hint. Every other failure removes the progress UI and
    /// shows the crash view.
    /// </summary>
    private void onLoaderFail(Exception e)
    {
        if (e is FileNotFoundException)
        {
            this.Exit();
            toasts.Push(
                ToastType.Error,
                "MIDlet JAR package could not be found. It was probably deleted or moved. Find it and drop here to import again."
            );
            return;
        }

        progress?.Expire();
        progress = null;
        progressList?.Expire();
        progressList = null;
        OnJvmCrash(e);
    }

    /// <summary>
    /// Public so a runner can report a JVM crash here as well. It clears the buttons and header,
    /// fills the scroll area according to the exception type, and replaces the top-bar text with a
    /// short message.
    /// </summary>
    public void OnJvmCrash(Exception e)
    {
        Logger.Error(e, "JVM crash", LoggingTarget.Runtime, true);
        bottomButtonsArea.Clear();
        Header.Clear();

        string message;

        switch (e)
        {
            case JavaLinkageException jle:
                // When a JVM error terminates the app
                message = "Linker has crashed.";

                // Walks the exception and each inner exception in turn, adding for each its type,
                // its message and, when known, the throwing method with its arguments.
                StringBuilder errorText = new();
                Exception? current = jle;
                while (current != null)
                {
                    errorText.Append($"\n\n{FontAwesome.Solid.Bolt.Icon} ");
                    errorText.Append(current.GetType().Name);
                    errorText.Append('\n');
                    errorText.Append(FontAwesome.Solid.CommentDots.Icon);
                    errorText.Append(' ');
                    errorText.Append(current.Message);

                    if (current.TargetSite != null)
                    {
                        errorText.Append('\n');
                        errorText.Append($"{FontAwesome.Solid.Code.Icon} Thrown from ");
                        errorText.Append(current.TargetSite.DeclaringType?.Name ?? "[global scope]");
                        errorText.Append('.');
                        errorText.Append(current.TargetSite.Name);
                        errorText.Append(DescriptorUtils.PrettyPrintNativeArgs(current.TargetSite));
                    }

                    current = current.InnerException;
                }

                infoScroll.Child = new TextFlowContainer()
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Text = errorText.ToString(),
                };
                break;

            case JavaUnhandledException jue:
                // When the MIDlet crashes itself with uncaught exception...
                message = $"MIDlet did not handle an exception.";
                handleJavaUnhandled(jue);
                break;

            case HashMismatchException hme:
                message = $"Hash mismatch";
                handleHashMismatch(hme);
                break;

            default:
                message = "JVM has crashed.";
                infoScroll.Child = new TextFlowContainer()
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Text = e.ToString(),
                };
                break;
        }

        Header.Clear();
        topBar.Children = new Drawable[]
        {
            new SpriteText()
            {
                Y = 10,
                Text = message,
            },
        };
    }

    /// <summary>
    /// Shows the exception message first, then one printed line per frame of the Java stack trace.
    /// </summary>
    private void handleJavaUnhandled(JavaUnhandledException jue)
    {
        FillFlowContainer flow = new FillFlowContainer()
        {
            Direction = FillDirection.Vertical,
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Child = new TextFlowContainer()
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Text = jue.Message,
            }
        };

        foreach (var frame in jue.Throwable.StackTrace)
        {
            flow.Add(Ui.Runner.Panels.LogPanel.Print(frame));
        }

        infoScroll.Child = flow;
    }

    /// <summary>
    /// Data folders under "midlets" are named by JAR hash. If a folder for the new hash already
    /// exists, the user is warned that it will be overwritten.
    /// </summary>
    private void handleHashMismatch(HashMismatchException hme)
    {
        Storage midletStorage = Host.Storage.GetStorageForDirectory("midlets");
        var existingFolders = midletStorage.GetDirectories(string.Empty).ToList();

        var errorMessage =
            $"SHA1 for you JAR does not match saved one.\n\n" +
            $"In local database: {hme.OldHash}\n" +
            $"But got: {hme.NewHash}\n\n" +
            $"This usually means that your JAR was corrupted." +
            $" If you are sure that this is not the case (you intentionally edited / rebuilt the JAR), " +
            $"press button below to update it in local database. Old replays and snapshots will be lost.";

        if (existingFolders.Contains(hme.NewHash))
        {
            errorMessage += "\n\nNote! There is already a data folder for a JAR with this hash. If you continue, it will be overwritten.";
        }

        infoScroll.Child = new TextFlowContainer()
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Text = errorMessage,
        };

        bottomButtonsArea.Child = new OkBelleButton()
        {
            RelativeSizeAxes = Axes.Both,
            Text = "Update hash in local database and move data",
            Action = () =>
            {
                // Moves every database entry with the old hash to the new one. Then it deletes any
                // conflicting folder, renames the old folder and saves the list, in that order, so
                // the move never lands on an existing directory.
                var oldDb = midlets.MIDletsList.Where(x => x.JarSHA1 == hme.OldHash).ToArray();

                foreach (var dbMidlet in oldDb)
                {
                    dbMidlet.JarSHA1 = hme.NewHash;
                }

                if (existingFolders.Contains(hme.NewHash))
                {
                    midletStorage.DeleteDirectory(hme.NewHash);
                }
                Directory.Move(midletStorage.GetFullPath(hme.OldHash), midletStorage.GetFullPath(hme.NewHash));
                midlets.SaveList();

                // Try to re-run
                var rerunMidlet = oldDb.FirstOrDefault(x => x.MIDletName == midlet.MIDletName);
                
                if (rerunMidlet is null)
                {
                    toasts.Push(ToastType.Warning, "Could not determine what MIDlet to run. Try again manually.");
                    this.Exit();
                    return;
                }

                performer.RunFromMenu((x) => x.Push(
                    new LoaderScreen(
                        new MIDletIntent(rerunMidlet.Detach())
                        {
                            AutoJvmRun = intent.AutoJvmRun,
                            HeapTracing = intent.HeapTracing,
                            RecordStore = intent.RecordStore,
                        }
                    )
                ));
            },
        };
    }

    /// <summary>
    /// Called by the class loader and JVM during loading on the loader thread; entries are only
    /// stored here and shown later by runnerReady.
    /// </summary>
    public void Log(LoadIssueType type, string className, string message)
    {
        log.Add(new LogMsg(type, className, message));
    }

    /// <summary>
    /// Link and compile progress reuse the loading bar, so each call shows the item name and a num
    /// / total count.
    /// </summary>
    public void ReportLinkProgress(int num, int total, string name) => setState(name, num, total);
    public void ReportCompileProgress(int num, int total, string name) => setState(name, num, total);

    /// <summary>
    /// Builds a plain-text report with the MIDlet name, JAR hash and release, then each issue in
    /// the same format runnerReady writes to the log.
    /// </summary>
    private void copyLoaderLog()
    {
        var sb = new StringBuilder();
        sb.AppendLine($"Attempted to load MIDlet \"{midlet.MIDletName}\"");
        sb.AppendLine($"JAR SHA1: {midlet.JarSHA1}");
        sb.AppendLine($"ML release: {MahoLatorGameBase.Version}");
        sb.AppendLine();

        foreach (var c in log)
        {
            sb.AppendLine($"{c.Type}, {c.ClassName}: {c.Message}");
        }

        clipboard.SetText(sb.ToString());
    }
}
