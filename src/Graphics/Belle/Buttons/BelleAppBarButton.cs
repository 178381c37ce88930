/*
 * A square app-bar button: a masked, rounded container holds a focus/press body and a centred
 * icon, and a tooltip is added once loading completes. Selected and Pressed are stored in the
 * body's bindables. The tooltip shows whenever the button is selected or hovered, and is rechecked
 * on selection changes, hover changes and load. The class caches itself as IAppBarButton, and the
 * tooltip reads its text, anchor and keybind drawable from that while loading.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using osuTK;
using MahoLator.Game.Graphics.Belle.Bodies;

namespace MahoLator.Game.Graphics.Belle.Buttons;

[Cached(typeof(IAppBarButton))]
public partial class BelleAppBarButton : CompositeDrawable, IAppBarButton
{
	private readonly BelleMultiFocusBody body;
	private readonly SpriteIcon icon;
	private readonly Container button;
	private readonly BelleAppBarTooltip tooltip;

	public IconUsage Icon
	{
		get => icon.Icon;
		set => icon.Icon = value;
	}

	public osu.Framework.Localisation.LocalisableString Text { get; set; }
	public Action? Action { get; set; }

	/// <summary>
	/// A new drawable is built on every read, so each caller gets its own instance; subclasses can
	/// override this to show real bindings.
	/// </summary>
	public virtual Drawable KeybindText => new SpriteText()
	{
		Text = "No keys bound.",
		Margin = new MarginPadding(6),
	};

	public bool Selected
	{
		get => body.Focused.Value;
		set
		{
			body.Focused.Value = value;
			updateTooltip();
		}
	}

	public bool Pressed
	{
		get => body.Pressed.Value;
		set => body.Pressed.Value = value;
	}

	public void TriggerSelect() => Selected = true;

	private void updateTooltip() => tooltip.Alpha = Selected || IsHovered ? 1 : 0;

	public float CornerRadius
	{
		get => button.CornerRadius;
		set => button.CornerRadius = value;
	}

	public float TooltipY
	{
		set => tooltip.Y = value;
	}

	public Anchor TooltipAnchor { get; set; } = Anchor.TopRight;

	public BelleAppBarButton()
	{
		Size = new Vector2(50);

		InternalChild = button = new Container
		{
			RelativeSizeAxes = Axes.Both,
			Masking = true,
			CornerRadius = 20,
			CornerExponent = 8,

			Children = new Drawable[]
			{
				body = new BelleMultiFocusBody(),
				icon = new SpriteIcon
				{
					Size = new Vector2(0.6f),
					RelativeSizeAxes = Axes.Both,
					Anchor = Anchor.Centre,
					Origin = Anchor.Centre,
				}
			}
		};

		tooltip = new BelleAppBarTooltip()
		{
			Y = 60,
		};
	}

	protected override bool OnHover(HoverEvent e)
	{
		updateTooltip();
		// Returning false leaves the hover unhandled, so drawables underneath still see it.
		return false;
	}

	protected override void OnHoverLost(HoverLostEvent e) => updateTooltip();

	protected override void LoadComplete()
	{
		base.LoadComplete();
		AddInternal(tooltip);
		updateTooltip();
	}

	/// <summary>
	/// Hit-testing goes only to the inner container, so the tooltip, though also an internal child,
	/// does not count for hover or clicks.
	/// </summary>
	public override bool ReceivePositionalInputAt(Vector2 screenSpacePos) => button.ReceivePositionalInputAt(screenSpacePos);

	protected override bool OnClick(ClickEvent e)
	{
		Action?.Invoke();
		// The click is left unhandled, so other drawables can still receive it.
		return false;
	}
}
