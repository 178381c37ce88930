/*
 * A clickable button with rounded corners, a press-state body and a centred text label. Key-driven
 * subclasses and wrappers animate the body through TriggerPress and TriggerRelease, without a
 * mouse.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using MahoLator.Game.Graphics.Belle.Bodies;

namespace MahoLator.Game.Graphics.Belle.Buttons;

public partial class BelleButton : ClickableContainer, IHasText
{
	protected readonly SpriteText DrawableText;

	private readonly BelleButtonBody body;

	public BelleButton()
	{
		CornerRadius = 6;

		Add(body = new BelleButtonBody());

		Add(DrawableText = new SpriteText
		{
			Font = BelleFonts.LightNokiaSans.With(size: 25),
			Anchor = Anchor.Centre,
			Origin = Anchor.Centre,
		});
	}

	public void TriggerPress() => body.OnPress();
	public void TriggerRelease() => body.OnRelease();

	public osu.Framework.Localisation.LocalisableString Text
	{
		get => DrawableText.Text;
		set => DrawableText.Text = value;
	}
	public FontUsage Font
	{
		get => DrawableText.Font;
		set => DrawableText.Font = value;
	}

	public IconUsage Icon
	{
		set
		{
			// An icon is shown as its glyph character in the icon's family and weight at size 20,
			// replacing the label.
			Text = value.Icon.ToString();
			Font = new FontUsage(value.Family, 20, value.Weight);
		}
	}

	protected override bool OnMouseDown(MouseDownEvent e)
	{
		// Mouse-down is marked handled so it does not reach drawables beneath.
		return true;
	}
}
