/*
 * Square 30-unit button with a rounded, masked body showing an icon over a BelleMultiFocusBody,
 * which runs Action when clicked.
 */
using System;
using MahoLator.Game.Graphics.Belle.Bodies;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using osuTK;

namespace MahoLator.Game.Graphics;

public partial class WindowButton : CompositeDrawable
{
	private readonly SpriteIcon icon;
	private readonly Container button;

	public IconUsage Icon
	{
		get => icon.Icon;
		set => icon.Icon = value;
	}

	public Action? Action { get; set; }

	public WindowButton()
	{
		Size = new(30f);

		AddInternal(button = new Container()
		{
			RelativeSizeAxes = Axes.Both,
			Masking = true,
			CornerRadius = 10,
			CornerExponent = 8,
			Children =
			[
				new BelleMultiFocusBody(),
				icon = new SpriteIcon()
				{
					Size = new Vector2(0.6f),
					RelativeSizeAxes = Axes.Both,
					Anchor = Anchor.Centre,
					Origin = Anchor.Centre,
				},
			],
		});
	}

	/// <summary>
	/// Hit testing uses the masked inner container, so its bounds and corner rounding decide which
	/// clicks are received.
	/// </summary>
	public override bool ReceivePositionalInputAt(Vector2 screenSpacePos) => button.ReceivePositionalInputAt(screenSpacePos);

	protected override bool OnClick(ClickEvent e)
	{
		Action?.Invoke();
		// Returning false leaves the click unhandled, so it can still reach drawables beneath the
		// button.
		return false;
	}
}
