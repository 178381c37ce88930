/*
 * Inline clickable text that sizes itself to its caption and, when selected, asks the injected
 * GameHost to open its URL externally.
 */
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Bases;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Platform;

namespace MahoLator.Game.Ui.About.Components
{
	public partial class Link : BelleClickableBase, IHasText
	{
		private readonly string url;
		private readonly SpriteText text;

		[Resolved]
		private GameHost host { get; set; } = null!;

		public Link(string url)
		{
			this.url = url;
			AutoSizeAxes = osu.Framework.Graphics.Axes.Both;

			// Size 25 with 5 on each side matches the plain text pieces that InfoRow adds, so
			// links and text line up within one row.
			text = new()
			{
				Font = BelleFonts.LightNokiaSans.With(size: 25),
				Margin = new osu.Framework.Graphics.MarginPadding { Horizontal = 5 },
			};

			AddInternal(text);
		}

		protected override void SelectAction() => host.OpenUrlExternally(url);

		public osu.Framework.Localisation.LocalisableString Text
		{
			get => text.Text;
			set => text.Text = value;
		}
	}
}
