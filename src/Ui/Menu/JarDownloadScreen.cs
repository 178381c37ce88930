/*
 * Downloads a JAR from the given URL through the MIDlet manager, shows its progress, and then
 * imports the file from the menu. A delayed alert warns of no network after five seconds unless
 * the first progress report cancels it first. A failed download also warns and exits the screen.
 */
using osu.Framework.Allocation;
using osu.Framework.Screens;
using osu.Framework.Threading;
using MahoLator.Game.Graphics;
using MahoLator.Game.IO;

namespace MahoLator.Game.Ui.Menu;

public partial class JarDownloadScreen : ScreenWithHeader
{
    private readonly string url;
    private readonly ProgressDisplay display;

    private ScheduledDelegate? noNetAlert;
    protected override string Title => "Downloading JAR package";

    [Resolved]
    private IToastsContainer toasts { get; set; } = null!;
    [Resolved]
    private MahoLatorGame game { get; set; } = null!;
    [Resolved]
    private MIDletManager midlets { get; set; } = null!;

    public JarDownloadScreen(string url)
    {
        this.url = url;
        AddInternal(display = new ProgressDisplay { TaskText = "Downloading JAR package" });
    }

    /// <summary>
    /// The empty body makes the header's exit button do nothing while the download runs.
    /// </summary>
    protected override void OnExitButton()
    {
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();
        noNetAlert = Scheduler.AddDelayed(() =>
        {
            toasts.NotifyNoNetwork();
        }, 5000);
        midlets.DownloadMIDletAsync(url, path =>
        {
            game.RunFromMenu(_ =>
            {
                toasts.Confirm(game);
                game.ImportJar(path);
            });
        }, _ =>
        {
            toasts.NotifyNoNetwork();
            this.Exit();
        }, (progressBytes, totalBytes) =>
        {
            // The first progress report cancels the pending no-network alert, and nulling it makes
            // later cancels no-ops.
            noNetAlert?.Cancel();
            noNetAlert = null;
            toasts.NotifyNetworkOk();
            // The received fraction, e.g. 512 of 2048 bytes gives 0.25, is scheduled onto this
            // drawable's scheduler before the display is touched.
            float progress = (float)progressBytes / totalBytes;
            Schedule(setProgress, progress);
        });
    }

    private void setProgress(float x) => display.Progress = x;
}
