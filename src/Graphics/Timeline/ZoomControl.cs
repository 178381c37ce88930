/*
 * Row of four timeline zoom buttons, ordered fast out, out, in, fast in. Each multiplies or
 * divides the resolved timeline's Zoom by 2, or by 10 for the fast ones, which also draw a larger
 * icon.
 */
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Buttons;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Graphics.Timeline;

[Cached]
public partial class ZoomControl : GridContainer
{
	public ZoomControl()
	{
		Drawable[][] topButtons =
		[
			[
				new ZoomButton(zoomIn: false, fast: true),
				new ZoomButton(zoomIn: false, fast: false),
				new ZoomButton(zoomIn: true, fast: false),
				new ZoomButton(zoomIn: true, fast: true)
			]
		];
		
		Content = topButtons;
	}

	public partial class ZoomButton : BelleButton
	{
		private readonly bool zoomIn;
		private readonly bool fast;
		
		public ZoomButton(bool zoomIn, bool fast)
		{
			this.zoomIn = zoomIn;
			this.fast = fast;
			
			var icon = zoomIn ? FontAwesome.Solid.SearchPlus : FontAwesome.Solid.SearchMinus;

			Text = icon.Icon.ToString();
			DrawableText.Font = new FontUsage(size: fast ? 25 : 18);
			RelativeSizeAxes = Axes.Both;

			Action = onClick;
		}

		private void onClick()
		{
			// E.g. a zoom of 4 becomes 40 after fast zoom-in and 2 after slow zoom-out.
			double factor = fast ? 10 : 2;
			if (zoomIn)
				timeline.Zoom *= factor;
			else
				timeline.Zoom /= factor;
		}

		[Resolved]
		private DrawableTimeline timeline { get; set; } = null!;
	}
}
