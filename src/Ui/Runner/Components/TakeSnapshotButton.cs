/*
 * Runner bar button that asks SnapshotManager to save a snapshot to storage.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class TakeSnapshotButton : RunnerBarButton
{
    public TakeSnapshotButton() : base(RunnerAction.SaveState)
    {
        Icon = FontAwesome.Solid.FileDownload;
        Action = take;
    }

    [Resolved]
    private IToastsContainer toasts { get; set; } = null!;

    [Resolved]
    private SnapshotManager snapshotManager { get; set; } = null!;

    private void take()
    {
        // A confirmation toast appears only when TakeSnapshotToStorage returns true. A false
        // result gives no feedback from this button.
        if (snapshotManager.TakeSnapshotToStorage())
            toasts.Confirm(this);
    }
}
