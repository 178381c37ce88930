/*
 * One labelled line of a contributor panel: an accent-coloured icon, then any number of text
 * pieces or links, with a tooltip naming the line. Each Add method returns the same row, so calls
 * can chain onto the constructor.
 */
using MahoLator.Game.Graphics.Belle;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.About.Components
{
	public partial class InfoRow : FillFlowContainer, IHasTooltip
	{
		/// <summary>
		/// Forcing positional input lets the row receive hover, which the tooltip needs.
		/// </summary>
		public override bool HandlePositionalInput => true;

		public InfoRow(IconUsage icon, string description)
		{
			TooltipText = description;
			Height = 25;
			RelativeSizeAxes = Axes.X;
			// 21 for the icon plus 2 above and 2 below fills the row's fixed height of 25.
			Add(new SpriteIcon
			{
				Icon = icon,
				Size = new osuTK.Vector2(21),
				Margin = new MarginPadding { Vertical = 2, Right = 7 },
				Colour = BelleColors.HeaderAccent,
			});
		}

		public InfoRow AddText(string text)
		{
			Add(new SpriteText
			{
				Text = text,
				Font = BelleFonts.LightNokiaSans.With(size: 25),
				Margin = new MarginPadding { Horizontal = 5 },
			});
			return this;
		}

		public InfoRow AddLink(string text, string url)
		{
			Add(new Link(url)
			{
				Text = text,
			});
			return this;
		}

		/// <summary>
		/// Each pair becomes one Link, in array order; an empty array adds nothing.
		/// </summary>
		public InfoRow AddLinks((string text, string url)[] links)
		{
			foreach (var item in links)
				AddLink(item.text, item.url);
			return this;
		}

		public osu.Framework.Localisation.LocalisableString TooltipText { get; }
	}
}
