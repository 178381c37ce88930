/*
 * A runner bar button that resets the RTA runner screen; when no such screen is resolved, the
 * click does nothing.
 */
using MahoLator.Game.Input;
using MahoLator.Game.Ui.Runner.Rta;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class RtaResetButton : RunnerBarButton
{
    [Resolved(CanBeNull = true)]
    private RtaRunnerScreen? runner { get; set; }

    public RtaResetButton() : base(RunnerAction.Reset)
    {
        Icon = FontAwesome.Solid.UndoAlt;
        Action = reset;
    }

    private void reset()
    {
        runner?.Reset();
    }
}
