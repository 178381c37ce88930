/*
 * A runner bar button whose popover lets the user load a saved snapshot; when none exist it shows
 * an info toast instead of a popover.
 */
using JetBrains.Annotations;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Toasts;
using MahoLator.Game.Input;
using osu.Framework.Allocation;

namespace MahoLator.Game.Ui.Runner.Components;

[UsedImplicitly]
public partial class LoadSnapshotButton : RunnerBarButton, IHasBellePopover
{
    public LoadSnapshotButton() : base(RunnerAction.LoadState)
    {
        Icon = osu.Framework.Graphics.Sprites.FontAwesome.Solid.Upload;
    }

    [Resolved]
    private IToastsContainer toasts { get; set; } = null!;

    [Resolved]
    private SnapshotManager snapshotManager { get; set; } = null!;

    public BellePopover? GetPopover()
    {
        // With no saved snapshots a toast explains why, and null is returned so no popover content
        // is built.
        if (!snapshotManager.HasSavedSnapshots)
        {
            toasts.Push(ToastType.Info, "This midlet has no snapshots. Save one first.");
            return null;
        }

        return new BellePopover()
        {
            Child = new SnapshotLoad()
        };
    }
}
