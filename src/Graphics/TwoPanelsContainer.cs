/*
 * Shows two vertical flows, Left and Right, side by side at half width inside a vertical scroll
 * area, and gives each the full width when the area is narrow.
 */
using MahoLator.Game.Graphics.Lists;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace MahoLator.Game.Graphics;

public partial class TwoPanelsContainer : CompositeDrawable
{
	public readonly FillFlowContainer Left;
	public readonly FillFlowContainer Right;

	/// <summary>
	/// True while the panels are side by side at half width.
	/// </summary>
	private bool fullSize = true;

	public TwoPanelsContainer()
	{
		RelativeSizeAxes = Axes.Both;
		AddInternal(new MLScrollContainer(Direction.Vertical)
		{
			RelativeSizeAxes = Axes.Both,
			Child = new NavigableForm
			{
				Direction = FillDirection.Full,
				Children =
				[
					Left = new()
					{
						AutoSizeAxes = Axes.Y,
						RelativeSizeAxes = Axes.X,
						Width = 0.5f,
						Padding = new() { Right = 5 },
					},
					Right = new()
					{
						AutoSizeAxes = Axes.Y,
						RelativeSizeAxes = Axes.X,
						Width = 0.5f,
						Padding = new() { Left = 5 },
					}
				]
			}
		});
	}

	protected override void Update()
	{
		// Widths from 800 to 850 keep the current layout, so a width close to one limit does not
		// flip it on every frame; for example, at 820 the layout stays as it was. Once both panels
		// are full width, the full-direction flow places Right below Left.
		if (fullSize && DrawWidth < 800)
		{
			fullSize = false;
			Left.Width = 1;
			Right.Width = 1;
			Left.Padding = new();
			Right.Padding = new();
		}
		else if (!fullSize && DrawWidth > 850)
		{
			fullSize = true;
			Left.Width = 0.5f;
			Right.Width = 0.5f;
			Left.Padding = new() { Right = 5 };
			Right.Padding = new() { Left = 5 };
		}
	}
}
