/*
 * A runner bar button restyled for the debugger panel: its tooltip is anchored top-left and shown
 * 35 units down, and the second constructor also sets a label text.
 */
using MahoLator.Game.Input;
using MahoLator.Game.Ui.Runner;

namespace MahoLator.Game.Graphics.Debugger;

public partial class DebuggerActionButton : RunnerBarButton
{
    public DebuggerActionButton(RunnerAction binding)
        : base(binding)
    {
        TooltipAnchor = osu.Framework.Graphics.Anchor.TopLeft;
        TooltipY = 35;
    }

    /// <summary>
    /// Uses the same tooltip placement as the first constructor and adds the given label.
    /// </summary>
    public DebuggerActionButton(RunnerAction binding, osu.Framework.Localisation.LocalisableString text)
        : base(binding)
    {
        TooltipAnchor = osu.Framework.Graphics.Anchor.TopLeft;
        TooltipY = 35;
        Text = text;
    }
}
