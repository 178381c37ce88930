/*
 * Header row for a tracker: a background body, the tracker's name at the left and, at the right, a
 * bolt icon shown while the tracker is active, refreshed every frame. Hovering shows the tracker's
 * total event count as a tooltip.
 */
using MahoLator.Game.EventsV2;
using MahoLator.Game.Graphics.Belle.Bodies;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Timeline;

public partial class DrawableTrackerCaption : CompositeDrawable, IHasTooltip
{
	public readonly IReadOnlyTracker Tracker;
	private readonly SpriteText state;

	/// <summary>
	/// Enabled so the caption receives hover, which the tooltip needs.
	/// </summary>
	public override bool HandlePositionalInput => true;

	public DrawableTrackerCaption(IReadOnlyTracker tracker)
	{
		Tracker = tracker;

		Height = 30;
		RelativeSizeAxes = Axes.X;

		AddInternal(new BelleMultiFocusBody());
		AddInternal(new SpriteText
		{
			X = 5,
			Y = 5,
			Text = tracker.Name
		});
		AddInternal(state = new SpriteText
		{
			Anchor = Anchor.TopRight,
			Origin = Anchor.TopRight,
			X = -5 - 5,
			Y = 5
		});
	}

	protected override void Update()
	{
		var s = new System.Text.StringBuilder();
		
		if (Tracker.IsInActiveState)
			s.Append(FontAwesome.Solid.Bolt.Icon);

		state.Text = s.ToString();
	}

	public LocalisableString TooltipText => $"Tracked events in total: {Tracker.EventsCount}";
}
