/*
 * A horizontal row container for debugger buttons that fills its parent, with 5 units of spacing
 * between children and 5 units of padding on each side.
 */
using osu.Framework.Graphics.Containers;
using osuTK;

namespace MahoLator.Game.Graphics.Debugger;

public partial class DebuggerControlsFillFlow : FillFlowContainer
{
    public DebuggerControlsFillFlow()
    {
        RelativeSizeAxes = osu.Framework.Graphics.Axes.Both;
        Direction = osu.Framework.Graphics.Containers.FillDirection.Horizontal;
        Spacing = new Vector2(5f);
        Padding = new osu.Framework.Graphics.MarginPadding { Horizontal = 5 };
    }
}
