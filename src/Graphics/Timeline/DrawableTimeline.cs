/*
 * Builds the timeline panel. A 200px left section holds scrolling lane captions and the zoom and
 * autoscroll controls, and the area to its right scrolls horizontally and holds the current-time
 * mark above one lane per tracker. The class is cached so that marks, events and state bars can
 * resolve it and call its step and tick conversions. Lanes are rebuilt whenever the router's
 * registered key trackers change: key trackers come first in ascending key order, then a fixed
 * list of other trackers. Each frame, autoscroll follows the current cycle, and after children
 * update, the scroll content is widened and the lanes are shifted to match the caption scroll.
 */
using System;
using System.Linq;
using MahoLator.Game.EventsV2;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics.Containers;

namespace MahoLator.Game.Graphics.Timeline;

[Cached]
public partial class DrawableTimeline : CompositeDrawable
{
    private readonly MLScrollContainer horizontalScroll;
    private readonly CompositeDrawable horizontalScrollChild;
    private readonly MLScrollContainer captionsScroll;

    /// <summary>
    /// This matches the 200px width of the left section and the left padding of the lanes area.
    /// </summary>
    private readonly FillFlowContainer<DrawableTrackerCaption> captions = new FillFlowContainer<DrawableTrackerCaption>
    {
        Width = 200,
        AutoSizeAxes = osu.Framework.Graphics.Axes.Y,
    };

    public readonly FillFlowContainer<DrawableTrackerBase> Trackers;

    public DrawableTimeline()
    {
        RelativeSizeAxes = osu.Framework.Graphics.Axes.Both;

        InternalChild = new BelleCompactSection
        {
            Text = "Timeline",
            RelativeSizeAxes = osu.Framework.Graphics.Axes.Y,
            Width = 200,
            Children =
            [
                new Container
                {
                    // Bottom padding of 62 leaves room for the zoom and autoscroll controls, which
                    // are 62px high together.
                    Padding = new osu.Framework.Graphics.MarginPadding { Bottom = 62 },
                    RelativeSizeAxes = osu.Framework.Graphics.Axes.Both,
                    Child = captionsScroll = new MLScrollContainer(osu.Framework.Graphics.Direction.Vertical)
                    {
                        RelativeSizeAxes = osu.Framework.Graphics.Axes.Both,
                        Child = captions
                    }
                },
                new FillFlowContainer
                {
                    Anchor = osu.Framework.Graphics.Anchor.BottomLeft,
                    Origin = osu.Framework.Graphics.Anchor.BottomLeft,
                    RelativeSizeAxes = osu.Framework.Graphics.Axes.X,
                    Height = 62,
                    Children =
                    [
                        new ZoomControl
                        {
                            RelativeSizeAxes = osu.Framework.Graphics.Axes.X,
                            Height = 30,
                        },
                        new BelleCheckBox
                        {
                            RelativeSizeAxes = osu.Framework.Graphics.Axes.X,
                            Text = "Autoscroll",
                            Current = autoscroll
                        }
                    ]
                }
            ],
        };

        // The left padding of 200 starts the scrolling area right after the caption section.
        AddInternal(new Container
        {
            RelativeSizeAxes = osu.Framework.Graphics.Axes.Both,
            Padding = new osu.Framework.Graphics.MarginPadding { Left = 200 },
            Child = horizontalScroll = new MLScrollContainer(osu.Framework.Graphics.Direction.Horizontal)
            {
                ScrollbarVisible = false,
                RelativeSizeAxes = osu.Framework.Graphics.Axes.Both,
                Child = horizontalScrollChild = new Container
                {
                    RelativeSizeAxes = osu.Framework.Graphics.Axes.Y,
                    Children =
                    [
                        new CurrentTimeMark(true),
                        new Container
                        {
                            RelativeSizeAxes = osu.Framework.Graphics.Axes.Both,
                            Padding = new osu.Framework.Graphics.MarginPadding { Top = 30, Bottom = 60 },
                            Masking = true,
                            Child = Trackers = new FillFlowContainer<DrawableTrackerBase>
                            {
                                RelativeSizeAxes = osu.Framework.Graphics.Axes.X,
                                AutoSizeAxes = osu.Framework.Graphics.Axes.Y,
                            },
                        }
                    ]
                }
            }
        });
    }

    /// <summary>
    /// Binding happens in LoadComplete because the router is resolved by then; passing true runs
    /// the rebuild once straight away.
    /// </summary>
    protected override void LoadComplete()
    {
        base.LoadComplete();

        trackedKeys.BindTo(router.RegisteredKeyTrackers);
        trackedKeys.BindCollectionChanged((sender, args) =>
        {
            recreateTrackers();
        }, true);
    }

    private void recreateTrackers()
    {
        // Captions and lanes are cleared together so that row n of each still refers to the same
        // tracker.
        captions.Clear();
        Trackers.Clear();

        // The keys are read from the router's list and sorted ascending, so lane order does not
        // depend on registration order.
        foreach (int key in router.RegisteredKeyTrackers.OrderBy(x => x))
        {
            var tracker = router.GetKeyTrackerOrDefault(key);

            // A missing key tracker skips only its own lane.
            if (tracker == null)
                continue;

            addTracker(tracker);
        }

        // The fixed trackers always follow the key lanes, in this order.
        addTracker(router.TouchTracker);
        addTracker(router.CommandTracker);
        addTracker(router.SingleSelectTracker);
        addTracker(router.MultipleSelectTracker);
        addTracker(router.TextChangeEventTracker);
        addTracker(router.MIDletStateTracker);
        addTracker(router.ResizeTracker);
    }

    /// <summary>
    /// Adding a caption and a lane in one call keeps the two columns aligned row by row.
    /// </summary>
    private void addTracker<T>(EventsV2.ITracker<T> tracker) where T : ITrackerEvent<T>
    {
        captions.Add(new DrawableTrackerCaption(tracker));
        Trackers.Add(new DrawableTracker<T>(tracker));
    }

    private readonly BindableList<int> trackedKeys = new BindableList<int>();

    [Resolved] private EventsV2.EventRouterV2 router { get; set; }

    /// <summary>
    /// Zoom is pixels per step, so 0.05 means 20 steps per pixel.
    /// </summary>
    private double zoom = 0.05;

    public double Zoom
    {
        get => zoom;
        set
        {
            // Only an upper limit of 40 is applied; the value is not clamped from below.
            double clipped = Math.Min(value, 40);

            // A value that is already almost equal is stored directly, which avoids starting a
            // transform for no visible change.
            if (osu.Framework.Utils.Precision.AlmostEquals(clipped, zoom, 0.0000001))
            {
                zoom = clipped;
                return;
            }

            // Otherwise the private field is animated toward the clipped value over 500 ms with
            // OutQuint easing.
            this.TransformTo(nameof(zoom), clipped, 500, osu.Framework.Graphics.Easing.OutQuint);
        }
    }

    private readonly BindableBool autoscroll = new BindableBool(true);

    protected override void Update()
    {
        if (autoscroll.Value)
        {
            // The JvmWrapper must be resolvable here, because it is dereferenced without a null
            // check.
            float x = TickToX((ulong)jvm.Jvm.CycleNumber);

            // Subtracting three quarters of the visible width keeps the current mark at that point
            // of the view; for a view 800px wide, the mark sits 600px from the left edge.
            x -= horizontalScroll.DrawWidth * 3 / 4;
            // Clamping to 0 stops the view from scrolling before the start while the cycle is
            // still small.
            x = Math.Max(0, x);

            horizontalScroll.ScrollTo(x, animated: false);
        }
    }

    protected override void UpdateAfterChildren()
    {
        base.UpdateAfterChildren();
        // Content width is twice the visible width plus the current scroll offset, so there is
        // always a full screen of space to scroll right into; for example, 800px visible at offset
        // 1000 gives 2600.
        horizontalScrollChild.Width = horizontalScroll.DrawWidth * 2 + horizontalScroll.Current;
        // The lanes have no vertical scroll of their own, so they are shifted by the caption
        // scroll offset to stay in line with their captions.
        Trackers.Y = -captionsScroll.Current;
    }

    [Resolved] private JvmWrapper jvm { get; set; }

    /// <summary>
    /// A tick is converted to a step by dividing by 1024; at zoom 0.05, tick 2048 becomes step 2
    /// and X 30.1.
    /// </summary>
    public float TickToX(ulong tick) => (float)(tick / 1024.0 * zoom + left_margin);
    public float StepToX(ulong step) => (float)(step * zoom + left_margin);

    /// <summary>
    /// These are the inverses of the two methods above, and the cast to long truncates toward zero.
    /// </summary>
    public long XToTick(float x) => (long)((x - left_margin) * 1024 / zoom);
    public long XToStep(float x) => (long)((x - left_margin) / zoom);

    public float VisibleTimelineAreaWidth => horizontalScroll.DrawWidth;
    public float VisibleTimelineAreaX => horizontalScroll.Current;

    /// <summary>
    /// Step 0 sits 30px from the left edge of the content.
    /// </summary>
    private const float left_margin = 30f;
}
