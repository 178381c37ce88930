/*
 * Builds the top of the about page as one full-width, auto-height vertical stack: a round logo, a
 * centred paragraph naming the emulator, a row of three link buttons and a wide banner image. Each
 * child uses a top-centre anchor and origin, so the stack stays centred as the page width changes.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.About.Components
{
	public partial class HeaderSection : FillFlowContainer
	{
		[BackgroundDependencyLoader]
		private void load()
		{
			RelativeSizeAxes = Axes.X;
			AutoSizeAxes = Axes.Y;
			Direction = FillDirection.Vertical;

			// A corner radius of 200 is half of the 400 side, so the rounded corners meet and the
			// logo takes a circular outline.
			Add(new NetworkSprite("https://assets.example/ml/about/ML_512.png")
			{
				Anchor = Anchor.TopCentre,
				Origin = Anchor.TopCentre,
				Size = new osuTK.Vector2(400),
				CornerRadius = 200,
				CornerExponent = 2
			});

			// Width 0.6 with auto height makes the paragraph wrap inside 60% of the page width and
			// grow downward as lines are added; TextAnchor centres each wrapped line.
			TextFlowContainer t = new(null)
			{
				RelativeSizeAxes = Axes.X,
				Width = 0.6f,
				AutoSizeAxes = Axes.Y,
				Anchor = Anchor.TopCentre,
				Origin = Anchor.TopCentre,
				Margin = new MarginPadding { Top = 20 },
				TextAnchor = Anchor.TopCentre,
			};

			t.AddText("MahoLator", x =>
			{
				x.Font = BelleFonts.BoldNokiaSans.With(size: 30);
				x.Colour = BelleColors.HeaderAccent;
			});

			// The leading space separates this run from the bold name, and both runs share one
			// flow so they wrap as a single sentence.
			t.AddText(" is a J2ME emulator for PC. It's based on MahoTrans, interpreter JVM written on C# completely from scratch.", x =>
			{
				x.Font = BelleFonts.LightNokiaSans.With(size: 30);
				x.Colour = osu.Framework.Graphics.Colour4.White;
			});

			AddInternal(t);
			AddInternal(new FillFlowContainer
			{
				Anchor = Anchor.TopCentre,
				Origin = Anchor.TopCentre,
				AutoSizeAxes = Axes.Both,
				Margin = new MarginPadding { Top = 30 },
				Children =
					[
						new HugeLinkButton("https://github.com/example-org") { Icon = FontAwesome.Brands.Github, Text = "GitHub" },
						new HugeLinkButton("https://t.me/example_chat") { Icon = FontAwesome.Brands.Telegram, Text = "Telegram" },
						new HugeLinkButton("https://assets.example/ml/") { Icon = FontAwesome.Solid.Link, Text = "Site" }
					]
			});
			AddInternal(new NetworkSprite("https://assets.example/ml/about/of-neg.png")
			{
				Margin = new MarginPadding { Top = 30 },
				Anchor = Anchor.TopCentre,
				Origin = Anchor.TopCentre,
				Size = new osuTK.Vector2(700, 200),
				CornerRadius = 50
			});
		}
	}
}
