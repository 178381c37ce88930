/*
 * A fixed 300 by 60 clickable button with an icon and a caption; selecting it opens its URL
 * externally through the GameHost.
 */
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Bases;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Platform;

namespace MahoLator.Game.Ui.About.Components
{
	public partial class HugeLinkButton : BelleClickableBase, IHasText
	{
		private readonly string url;

		private readonly SpriteText text;
		private readonly SpriteIcon icon;

		[Resolved]
		private GameHost host { get; set; } = null!;

		public HugeLinkButton(string url)
		{
			this.url = url;
			Height = 60;
			Width = 300;

			text = new()
			{
				Font = BelleFonts.LightNokiaSans.With(size: 40),
				Margin = new MarginPadding { Horizontal = 5 },
				X = 60,
				Y = 10
			};
			// The 40-unit icon at (10, 10) leaves 10 above and below it within the 60 height, and
			// the caption at X 60 starts 10 past the icon's right edge.
			icon = new()
			{
				Size = new osuTK.Vector2(40),
				X = 10,
				Y = 10
			};

			AddInternal(icon);
			AddInternal(text);
		}

		protected override void SelectAction() => host.OpenUrlExternally(url);

		/// <summary>
		/// Text and Icon forward to the child drawables built in the constructor, so object
		/// initializers can set them.
		/// </summary>
		public osu.Framework.Localisation.LocalisableString Text
		{
			get => text.Text;
			set => text.Text = value;
		}

		public IconUsage Icon { get => icon.Icon; set => icon.Icon = value; }
	}
}
