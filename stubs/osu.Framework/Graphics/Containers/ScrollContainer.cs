// Stand-in for osu!framework's ScrollContainer: content offset by the scroll position, moved by wheel, drag, keys and ScrollIntoView.
using osu.Framework.Graphics.Shapes;
using osu.Framework.Input.Events;
using osuTK;
using osuTK.Input;

namespace osu.Framework.Graphics.Containers;

public abstract class ScrollContainer<T> : Container<T>
    where T : Drawable
{
    public readonly Direction ScrollDirection;
    protected readonly Container<T> ScrollContent;
    protected readonly ScrollbarContainer Scrollbar;
    private readonly int axis;
    private float lastScrollbarSize = -1;

    protected override Container<T> Content => ScrollContent;

    public bool ScrollbarVisible { get; set; } = true;
    /// <summary>
    /// Stored but unused here; in the engine, false pads the content so the scrollbar sits beside
    /// it rather than over it.
    /// </summary>
    public bool ScrollbarOverlapsContent { get; set; } = true;
    public float ScrollDistance { get; set; } = 80;

    /// <summary>The current scroll position (always the target: scrolling is not animated).</summary>
    public float Current { get; private set; }

    public float Target => Current;
    public float AvailableContent => Of(ScrollContent.DrawSize, axis);
    public float DisplayableContent => ChildSizeAxis(axis);
    public float ScrollableExtent => Math.Max(AvailableContent - DisplayableContent, 0);

    protected ScrollContainer(Direction scrollDirection = Direction.Vertical)
    {
        ScrollDirection = scrollDirection;
        axis = (int)scrollDirection;
        AddInternal(ScrollContent = new Container<T>
        {
            RelativeSizeAxes = scrollDirection == Direction.Vertical ? Axes.X : Axes.Y,
            AutoSizeAxes = scrollDirection == Direction.Vertical ? Axes.Y : Axes.X,
        });
        AddInternal(Scrollbar = CreateScrollbar(scrollDirection));
        Scrollbar.Anchor = Scrollbar.Origin = scrollDirection == Direction.Vertical ? Anchor.TopRight : Anchor.BottomLeft;
    }

    protected abstract ScrollbarContainer CreateScrollbar(Direction direction);

    public void ScrollTo(float value, bool animated = true, double? distanceDecay = null)
    {
        Current = Math.Clamp(value, 0, ScrollableExtent);
        applyPosition();
    }

    public void ScrollBy(float offset, bool animated = true) => ScrollTo(Current + offset, animated);

    /// <summary>Scrolls just enough for <paramref name="d"/> to be fully shown.</summary>
    public void ScrollIntoView(Drawable d, bool animated = true)
    {
        var quad = d.ScreenSpaceDrawQuad;
        float min = Of(ScrollContent.ToLocalSpace(quad.TopLeft), axis), max = Of(ScrollContent.ToLocalSpace(quad.BottomRight), axis);
        if (min < Current) ScrollTo(min, animated);
        else if (max > Current + DisplayableContent) ScrollTo(max - DisplayableContent, animated);
    }

    private void applyPosition()
    {
        float pos = -Current;
        if (axis == 0 && ScrollContent.X != pos) ScrollContent.X = pos;
        if (axis == 1 && ScrollContent.Y != pos) ScrollContent.Y = pos;
    }

    protected override void UpdateAfterChildren()
    {
        base.UpdateAfterChildren();
        if (Current > ScrollableExtent) ScrollTo(ScrollableExtent, false);
        applyPosition();

        float size = AvailableContent > 0 ? Math.Min(1, DisplayableContent / AvailableContent) * DisplayableContent : 0;
        if (size != lastScrollbarSize)
        {
            lastScrollbarSize = size;
            Scrollbar.ResizeTo(size);
        }

        Scrollbar.Alpha = ScrollbarVisible && ScrollableExtent > 0 ? 1 : 0;
    }

    protected override bool OnScroll(ScrollEvent e)
    {
        ScrollBy(-Of(e.ScrollDelta, e.ScrollDelta[axis] == 0 ? 1 - axis : axis) * ScrollDistance);
        return true;
    }

    /// <summary>
    /// Claims every drag here; the engine declines drags made with a button other than the left
    /// one.
    /// </summary>
    protected override bool OnDragStart(DragStartEvent e) => true;

    /// <summary>
    /// Drags stop at the ends at once here; the engine lets a drag pull past an end and, on
    /// release, springs back and keeps the drag's momentum.
    /// </summary>
    protected override void OnDrag(DragEvent e) => ScrollBy(-Of(e.Delta, axis), false);

    protected override bool OnKeyDown(KeyDownEvent e)
    {
        switch (e.Key)
        {
            case Key.PageUp:
                ScrollBy(-DisplayableContent);
                return true;

            case Key.PageDown:
                ScrollBy(DisplayableContent);
                return true;
        }

        return false;
    }

    public abstract class ScrollbarContainer : Container
    {
        public readonly Direction ScrollDirection;

        protected ScrollbarContainer(Direction direction)
        {
            ScrollDirection = direction;
        }

        public abstract void ResizeTo(float val, int duration = 0, Easing easing = Easing.None);
    }
}

public class BasicScrollContainer<T> : ScrollContainer<T>
    where T : Drawable
{
    public BasicScrollContainer(Direction scrollDirection = Direction.Vertical)
        : base(scrollDirection)
    {
    }

    protected override ScrollbarContainer CreateScrollbar(Direction direction) => new BasicScrollbar(direction);

    protected class BasicScrollbar : ScrollbarContainer
    {
        public BasicScrollbar(Direction direction)
            : base(direction)
        {
            Child = new Box { RelativeSizeAxes = Axes.Both };
        }

        public override void ResizeTo(float val, int duration = 0, Easing easing = Easing.None) =>
            this.ResizeTo(ScrollDirection == Direction.Vertical ? new Vector2(10, val) : new Vector2(val, 10), duration, easing);
    }
}

public class BasicScrollContainer : BasicScrollContainer<Drawable>
{
    public BasicScrollContainer(Direction scrollDirection = Direction.Vertical)
        : base(scrollDirection)
    {
    }
}
