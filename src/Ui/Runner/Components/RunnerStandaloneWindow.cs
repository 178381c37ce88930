/*
 * Builds a centred 600×700 floating window with a background body, a one-pixel accent line under a
 * header, a title text and a close button. Subclasses add children through Content, which sits
 * inside the padded Body container so it stays clear of the header. The Text property reads and
 * writes the header sprite.
 */
using System;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Lists;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Components;

public abstract partial class RunnerStandaloneWindow : RunnerWindowBase, IHasText
{
	public const int CONTROLS_PADDING = 6;
	public const int CONTENT_PADDING = 10;
	public const int HEADER_HEIGHT = 45;

	private readonly SpriteText header;
	protected readonly Container Body;

	protected override Container<Drawable> Content { get; }

	protected RunnerStandaloneWindow()
	{
		// Content must exist before the Body container below wraps it, since child additions from
		// subclasses go here instead of to the internal children.
		Content = new Container
		{
			RelativeSizeAxes = Axes.Both
		};

		Anchor = Origin = Anchor.Centre;
		Width = 600;
		Height = 700;

		AddInternal(new BelleOverlayBody());

		// The line spans the width minus CONTROLS_PADDING on each side, and its bottom-centre
		// origin at Y = HEADER_HEIGHT puts its lower edge at 45 px.
		AddInternal(new Container
		{
			Anchor = Anchor.TopCentre,
			Origin = Anchor.BottomCentre,
			RelativeSizeAxes = Axes.X,
			Y = HEADER_HEIGHT,
			Height = 1,
			Padding = new MarginPadding { Horizontal = CONTROLS_PADDING },
			Child = new Box
			{
				RelativeSizeAxes = Axes.Both,
				Colour = BelleColors.HeaderAccent
			}
		});

		AddInternal(header = new SpriteText
		{
			Font = BelleFonts.BoldNokiaSans.With(size: 25),
			Colour = BelleColors.HeaderAccent,
			X = 20,
			Y = 10
		});

		// Closing expires the window instead of hiding it.
		AddInternal(new WindowButton
		{
			Anchor = Anchor.TopRight,
			Origin = Anchor.TopRight,
			Y = 7,
			X = -7,
			Icon = FontAwesome.Solid.Times,
			Action = () => Expire()
		});

		// A top padding of 55 clears the 45 px header plus a 10 px gap.
		AddInternal(Body = new Container
		{
			RelativeSizeAxes = Axes.Both,
			Padding = new MarginPadding { Horizontal = 20, Top = 55, Bottom = CONTENT_PADDING },
			Child = Content
		});
	}

	public LocalisableString Text
	{
		get { return header.Text; }
		set { header.Text = value; }
	}
}
