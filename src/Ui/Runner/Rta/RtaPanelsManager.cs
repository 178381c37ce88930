/*
 * Configures the runner's panel manager for RTA runs: state view tools are disabled and only three
 * panels are offered.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Ui.Runner.Panels;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using osuTK;
using osuTK.Input;

namespace MahoLator.Game.Ui.Runner.Rta;

public partial class RtaPanelsManager : PanelsManager{
    public override bool AllowStateViewTools => false;

    /// <summary>
    /// Each tuple pairs a panel type with its icon, the runner action that toggles it, and the
    /// position it is placed at: run info on the left, keypad at the bottom, timeline on the right.
    /// </summary>
    public override (System.Type Panel, IconUsage Icon, Input.RunnerAction Action, Components.PanelPosition Position)[] AvailablePanels { get; } = [
        (typeof(RtaPanel), FontAwesome.Solid.Forward, Input.RunnerAction.ToggleRtaInfo, Components.PanelPosition.Left),
        (typeof(NumericKeypad), FontAwesome.Solid.Keyboard, Input.RunnerAction.ToggleKeypad, Components.PanelPosition.Bottom),
        (typeof(TimelinePanel), FontAwesome.Solid.ExchangeAlt, Input.RunnerAction.ToggleTimeline, Components.PanelPosition.Right),
        ];
}
