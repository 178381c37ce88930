/*
 * Sprite text whose TooltipText appears with no delay, and which takes positional input so that
 * hovering it can open the tooltip.
 */
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Graphics;

public class TooltippedText : SpriteText, IHasTooltip
{
    public override bool HandlePositionalInput => true;
    public LocalisableString TooltipText { get; set; }
    public double AppearDelay => 0;
}
