/*
 * A runner bar button that asks for a yes/no confirmation, then quits through the runner screen's
 * clean exit.
 */
using MahoLator.Game.Graphics;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class KillButton : RunnerBarButton
{
    [Resolved(CanBeNull = true)]
    private RunnerScreen? runner { get; set; }

    [Resolved]
    private IDialogContainer dialog { get; set; } = null!;

    public KillButton() : base(Input.RunnerAction.KillJvm)
    {
        Icon = FontAwesome.Solid.TimesCircle;
        Action = killJvm;
    }

    private void killJvm()
    {
        // Only confirming calls ExitClean, and that does nothing when no RunnerScreen was
        // resolved.
        dialog.PushYesNo("Kill MIDlet and quit?", "This may leave external resources (records, file system, sockets, etc.) in undefined state.", () => runner?.ExitClean(), "Quit", "Cancel");
    }
}
