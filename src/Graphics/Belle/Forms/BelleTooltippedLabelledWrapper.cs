/*
 * Adds a settable tooltip to the label wrapper and turns on positional input, so hover can reach
 * it and the tooltip can appear.
 */
using MahoLator.Game.Graphics.Belle.Bodies;
using osu.Framework.Audio.Sample;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Input.Events;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Belle.Forms;

public partial class BelleTooltippedLabelledWrapper : BelleLabelWrapper, IHasTooltip
{
    public override bool HandlePositionalInput => true;
    public LocalisableString TooltipText { get; set; }
}
