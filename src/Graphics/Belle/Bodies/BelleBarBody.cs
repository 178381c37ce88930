/*
 * Draws a full-width bar background with a light-to-dark vertical gradient and a thin shadow strip
 * 1/60 of the height tall, placed 1/60 of the height below the top edge; the height is left to the
 * caller.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osuTK;

namespace MahoLator.Game.Graphics.Belle.Bodies;

public partial class BelleBarBody : CompositeDrawable
{
	public BelleBarBody()
	{
		RelativeSizeAxes = Axes.X;

		AddInternal(new Box
		{
			RelativeSizeAxes = Axes.Both,
			Colour = ColourInfo.GradientVertical(BelleColors.BarLight, BelleColors.BarDark),
		});
		AddInternal(new Box
		{
			Colour = BelleColors.BarShadow,
			RelativeSizeAxes = Axes.Both,
			RelativePositionAxes = Axes.Both,
			Width = 1,
			Height = 1 / 60f,
			X = 0,
			Y = 1 / 60f,
			EdgeSmoothness = new(0f, 1f),
		});
	}
}
