/*
 * Draws one event from a tracker as a 14px diamond in the accent colour. Update moves it to its
 * step's X on the resolved DrawableTimeline each frame. Hovering shows the event's ToString as a
 * tooltip, with no delay.
 */
using MahoLator.Game.EventsV2;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Graphics.Timeline;

public partial class DrawableEvent<T> : DrawableEventBase, IHasTooltip where T : ITrackerEvent<T>
{
    public T EventModel;

    [Resolved] private DrawableTimeline timeline { get; set; }

    public DrawableEvent(T eventModel)
    {
        EventModel = eventModel;

        AddInternal(new Box
        {
            Anchor = osu.Framework.Graphics.Anchor.Centre,
            Origin = osu.Framework.Graphics.Anchor.Centre,
            Size = new Vector2(14),
            Colour = Belle.BelleColors.HeaderAccent,
            Rotation = 45
        });
    }

    protected override void Update()
    {
        X = timeline.StepToX(EventModel.Step);
    }

    /// <summary>
    /// Turning on positional input lets hover reach this drawable, which the tooltip depends on.
    /// </summary>
    public override bool HandlePositionalInput => true;

    public LocalisableString TooltipText => EventModel.ToString() ?? string.Empty;

    public double AppearDelay => 0;
}
