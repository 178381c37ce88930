/*
 * A full-width section title: the accent-coloured heading text sits centred between two 200 by 30
 * bars whose gradients fade to transparent away from the text.
 */
using MahoLator.Game.Graphics.Belle;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.About.Components
{
	public partial class SectionHeader : CompositeDrawable, IHasText
	{
		const int text_size = 60;
		const int box_size = 30;
		const int box_length = 200;

		private readonly SpriteText text;

		public SectionHeader()
		{
			text = new SpriteText
			{
				Font = BelleFonts.BoldNokiaSans.With(size: text_size),
				Colour = BelleColors.HeaderAccent,
			};

			RelativeSizeAxes = Axes.X;
			AutoSizeAxes = Axes.Y;
			Margin = new MarginPadding { Top = 50, Bottom = 30 };

			AddInternal(new FillFlowContainer
			{
				AutoSizeAxes = Axes.Both,
				Anchor = Anchor.TopCentre,
				Origin = Anchor.TopCentre,
				Spacing = new osuTK.Vector2(10),
				Children =
				[
					new Box
					{
						// 15 above and 15 below the 30-high bar add up to 60, the text size, so
						// the bar sits level with the middle of the heading.
						Margin = new MarginPadding { Vertical = 15 },
						Size = new osuTK.Vector2(box_length, box_size),
						Colour = ColourInfo.GradientHorizontal(BelleColors.HeaderAccent.Opacity(0), BelleColors.HeaderAccent),
					},

					text,

					new Box
					{
						Margin = new MarginPadding { Vertical = 15 },
						Size = new osuTK.Vector2(box_length, box_size),
						Colour = ColourInfo.GradientHorizontal(BelleColors.HeaderAccent, BelleColors.HeaderAccent.Opacity(0)),
					},
				]
			});
		}

		/// <summary>
		/// Text forwards to the inner SpriteText, so the title can be set after construction.
		/// </summary>
		public osu.Framework.Localisation.LocalisableString Text { get => text.Text; set => text.Text = value; }
	}
}
