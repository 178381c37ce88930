/*
 * Builds a tooltip for the IAppBarButton taken from dependencies: an overlay body behind a padded
 * vertical list with the button's text and its keybind drawable. The box and both entries are
 * aligned to the button's TooltipAnchor. The values are read once at load, so later changes to the
 * button are not shown.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using MahoLator.Game.Graphics.Belle.Bodies;

namespace MahoLator.Game.Graphics.Belle.Buttons;

public partial class BelleAppBarTooltip : CompositeDrawable
{
	[BackgroundDependencyLoader]
	private void load(IAppBarButton button)
	{
		Anchor = button.TooltipAnchor;
		Origin = button.TooltipAnchor;
		AutoSizeAxes = Axes.Both;

		AddInternal(new BelleOverlayBody());
		AddInternal(new FillFlowContainer
		{
			Padding = new MarginPadding(10),
			AutoSizeAxes = Axes.Both,
			Direction = FillDirection.Vertical,
			Spacing = new(4),
			Children =
			[
				new SpriteText
				{
					Text = button.Text,
					Anchor = button.TooltipAnchor,
					Origin = button.TooltipAnchor,
				},
				button.KeybindText.With(x =>
				{
					x.Anchor = button.TooltipAnchor;
					x.Origin = button.TooltipAnchor;
				}),
			]
		});
	}
}
