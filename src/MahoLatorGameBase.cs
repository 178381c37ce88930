/*
 * Base game class that registers embedded resource stores and fonts, creates the config and local
 * image store when the host is set, and exposes them through a dependency container that it keeps
 * a reference to. It derives version strings from the entry assembly and binds the UI scale to its
 * setting. Dropped files are debounced and passed to HandleImport, which subclasses override along
 * with the high-rate hooks.
 */
using System;
using System.Reflection;
using MahoLator.Assets;
using MahoLator.Game.Graphics;
using MahoLator.Game.IO;
using MahoLator.Resources;
using osu.Framework;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.IO.Stores;
using osu.Framework.Platform;
using osu.Framework.Threading;
using osuTK;
using osuTK.Input;
using Newtonsoft.Json;

namespace MahoLator.Game;

[Cached]
public class MahoLatorGameBase : osu.Framework.Game
{
    /// <summary>
    /// Falls back to version 0.0 when the entry assembly or its version is missing, which makes
    /// Version "local".
    /// </summary>
    public static Version DeployVersion => Assembly.GetEntryAssembly()?.GetName().Version ?? new Version();

    /// <summary>
    /// Only builds whose major version is at least 2024 count as deployed; CheckUpdates uses this
    /// to skip silent checks.
    /// </summary>
    public static bool IsDeployed => DeployVersion.Major >= 2024;

    public static string Version
    {
        get
        {
            var ver = DeployVersion;
            // For example, 2024.3.1.0 gives "2024.3.1", and the revision part is dropped.
            return ver.Major <= 0 ? "local" : $"{ver.Major}.{ver.Minor}.{ver.Build}";
        }
    }

    protected DependencyContainer LocalDependencies = null!;

    [BackgroundDependencyLoader]
    private void load()
    {
        Resources.AddStore(new DllResourceStore(MahoLatorAssets.ResourceAssembly));
        Resources.AddStore(new DllResourceStore(typeof(MahoLatorResources).Assembly));

        AddFont(Resources, @"Fonts/NokiaSans-Light/NokiaSans-Light");
        AddFont(Resources, @"Fonts/NokiaSans/NokiaSans");
        AddFont(Resources, @"Fonts/S60ZDIGI/S60ZDIGI");

        LocalDependencies.Cache(Config);
        LocalDependencies.Cache(LocalImages);
        var largeTextureStore = new RetryingLargeTextureStore(Host.Renderer, Host.CreateTextureLoaderStore(new OnlineStore()));
        LocalDependencies.Cache(largeTextureStore);

        // Binding links UiScale to the stored value, so changes to either side reach the other and
        // LoadComplete's scale handler.
        Config.BindWith(MLGlobalSetting.UiScale, UiScale);
    }

    protected MLConfig Config = null!;
    protected LocalImagesStore LocalImages = null!;

    /// <summary>
    /// The range is 0.5 to 2 in steps of 0.01, so stored values outside it are clamped.
    /// </summary>
    public BindableFloat UiScale = new BindableFloat(0f)
    {
        MinValue = 0.5f,
        MaxValue = 2f,
        Precision = 0.01f
    };

    public override void SetHost(GameHost host)
    {
        base.SetHost(host);
        LocalImages = new LocalImagesStore(host);
        // Config and LocalImages are created here because load, which caches them, runs only after
        // the host is set.
        Config = new MLConfig(host.Storage);

        if (host.Window != null)
        {
            host.Window!.MinSize = new System.Drawing.Size(450, 300);
            host.Window.DragDrop += f =>
            {
                // Each drop cancels the pending import and reschedules it 100 ms later, so a burst
                // of dropped files imports only the last one.
                pendingImport = f;
                dragDropImportSchedule?.Cancel();
                dragDropImportSchedule = Scheduler.AddDelayed(() => HandleImport(pendingImport), 100);
            };
        }
    }

    public void ResetIcon()
    {
        // The stream is disposed after the window icon is set from it; a missing resource leaves
        // the icon unchanged.
        var stream = Textures.GetStream("ML_256.png");
        if (stream != null)
        {
            Host.Window.SetIconFromStream(stream);
            stream.Dispose();
        }
    }

    public void BringToFront()
    {
        Host.Window.Show();
        Host.Window.Raise();
    }

    /// <summary>
    /// Import a file.
    /// </summary>
    /// <param name="file">Path to importing file.</param>
    /// <returns>True on success, false on error.</returns>
    public virtual bool HandleImport(string file)
    {
        return false;
    }

    public virtual void ExitHighHzMode() { }

    public virtual void EnterHighHzMode() { }

    private string pendingImport = null!;

    private ScheduledDelegate? dragDropImportSchedule;

    protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
    {
        // Keeps a reference to the container so load can cache Config, LocalImages and the texture
        // store for all children.
        return LocalDependencies = new DependencyContainer(base.CreateChildDependencies(parent));
    }
}
