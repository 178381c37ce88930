/*
 * Supplies the tooltip container with BelleTooltip instances as its tooltip visual.
 */
using MahoLator.Game.Graphics.Belle;
using osu.Framework.Graphics.Cursor;

namespace MahoLator.Game.Graphics;

public class BelleTooltipContainer : TooltipContainer
{
    protected override ITooltip CreateTooltip() => new BelleTooltip();
}
