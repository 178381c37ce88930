// Stand-in for osu!framework's CompositeDrawable and Container: an ordered child list with parent links, padding and auto-size.
using System.Collections;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Effects;
using osuTK;

namespace osu.Framework.Graphics.Containers;

public interface IContainer : IDrawable
{
    Axes AutoSizeAxes { get; set; }
}

public interface IContainerEnumerable<out T> : IContainer
    where T : IDrawable
{
    IReadOnlyList<T> Children { get; }
}

public abstract class CompositeDrawable : Drawable
{
    private readonly List<Drawable> internalChildren = new List<Drawable>();
    private MarginPadding padding;
    private Axes autoSizeAxes;
    private long addCounter;
    private readonly Dictionary<Drawable, long> addOrder = new Dictionary<Drawable, long>();

    /// <summary>Bumped whenever the child list changes, so typed views can refresh.</summary>
    private protected int ChildrenVersion;

    public IReadOnlyList<Drawable> InternalChildren
    {
        get => internalChildren;
        protected internal set
        {
            ClearInternal();
            AddRangeInternal(value);
        }
    }

    protected internal Drawable InternalChild
    {
        get => internalChildren.Single();
        set
        {
            ClearInternal();
            AddInternal(value);
        }
    }

    public Axes AutoSizeAxes
    {
        get => autoSizeAxes;
        set
        {
            if (autoSizeAxes == value) return;
            autoSizeAxes = value;
            Invalidate();
            OnSizingChanged();
        }
    }

    public MarginPadding Padding
    {
        get => padding;
        set
        {
            padding = value;
            Invalidate();
        }
    }

    public bool Masking { get; set; }
    public float CornerRadius { get; set; }
    public float CornerExponent { get; set; } = 2;
    public float BorderThickness { get; set; }
    public ColourInfo BorderColour { get; set; } = Colour4.Black;
    public float MaskingSmoothness { get; set; } = 1;
    public EdgeEffectParameters EdgeEffect { get; set; }

    protected internal virtual void AddInternal(Drawable drawable)
    {
        if (drawable.Parent == this) return;
        if (drawable.Parent != null) throw new InvalidOperationException($"{drawable} already has a parent ({drawable.Parent}).");

        drawable.Parent = this;
        drawable.RootClock = null;
        addOrder[drawable] = ++addCounter;
        internalChildren.Add(drawable);
        SortInternal();
        if (LoadState >= LoadState.Loading) drawable.Load(Dependencies);
    }

    protected internal void AddRangeInternal(IEnumerable<Drawable> drawables)
    {
        foreach (var d in drawables.ToList()) AddInternal(d);
    }

    protected internal virtual bool RemoveInternal(Drawable drawable, bool disposeImmediately)
    {
        if (!internalChildren.Remove(drawable)) return false;
        addOrder.Remove(drawable);
        drawable.Parent = null;
        drawable.IsHovered = false;
        ChildrenVersion++;
        Invalidate();
        if (disposeImmediately) drawable.Dispose();
        return true;
    }

    protected internal virtual void ClearInternal(bool disposeChildren = true)
    {
        foreach (var d in internalChildren.ToList()) RemoveInternal(d, disposeChildren);
    }

    /// <summary>Keeps children in draw order: higher depth first, then the order they were added.</summary>
    internal void SortInternal()
    {
        var sorted = internalChildren.OrderByDescending(c => c.Depth).ThenBy(c => addOrder.GetValueOrDefault(c)).ToList();
        internalChildren.Clear();
        internalChildren.AddRange(sorted);
        ChildrenVersion++;
        Invalidate();
    }

    public void LoadComponent<T>(T component) where T : Drawable
    {
        if (component.Parent == null && component.RootClock == null) component.RootClock = Clock;
        component.Load(Dependencies);
    }

    /// <summary>Loads at once (synchronously) and runs the callback on this drawable's next update.</summary>
    public Task LoadComponentAsync<T>(T component, Action<T>? onLoaded = null, CancellationToken cancellation = default) where T : Drawable
    {
        LoadComponent(component);
        if (onLoaded != null) Schedule(() =>
        {
            if (!cancellation.IsCancellationRequested) onLoaded(component);
        });
        // The returned task has already completed, whereas the engine's task finishes only when
        // its background load ends.
        return Task.CompletedTask;
    }

    private protected override void LoadChildren()
    {
        foreach (var c in internalChildren.ToList())
            if (c.Parent == this)
                c.Load(Dependencies);
    }

    private protected override void UpdateChildren()
    {
        foreach (var c in internalChildren.ToArray())
        {
            if (c.Parent != this) continue;
            c.UpdateSubTree();
            // A child is removed and disposed as soon as its time reaches LifetimeEnd, whereas the
            // engine's CompositeDrawable also weighs LifetimeStart and RemoveWhenNotAlive.
            if (c.LifetimeEnd != double.MaxValue && c.Time >= c.LifetimeEnd)
                RemoveInternal(c, true);
        }
    }

    protected override void Dispose(bool isDisposing)
    {
        if (IsDisposed) return;
        base.Dispose(isDisposing);
        foreach (var c in internalChildren.ToList()) c.Dispose();
    }

    // ---- layout ----

    internal float ChildSizeAxis(int axis) => Math.Max(0, DrawSizeAxis(axis) - Of(Padding, axis, false) - Of(Padding, axis, true));

    public Vector2 ChildSize => new Vector2(ChildSizeAxis(0), ChildSizeAxis(1));
    public Vector2 ChildOffset => new Vector2(Padding.Left, Padding.Top);
    public Vector2 RelativeToAbsoluteFactor => ChildSize;

    /// <summary>The position a layout container gives <paramref name="child"/> on this axis (top-left of its layout rectangle), or null.</summary>
    internal virtual float? FlowPositionAxis(Drawable child, int axis) => null;

    private protected override float ComputeDrawSize(int axis)
    {
        var flag = AxisFlag(axis);
        if ((AutoSizeAxes & flag) == 0) return base.ComputeDrawSize(axis);

        float max = 0;
        foreach (var c in internalChildren)
        {
            if (!c.IsPresent || (c.RelativeSizeAxes & flag) != 0) continue;
            max = Math.Max(max, ExtentOf(c, axis));
        }

        return max + Of(Padding, axis, false) + Of(Padding, axis, true);
    }

    /// <summary>How far a child reaches along an axis, measured without anchors (for auto-size).</summary>
    internal float ExtentOf(Drawable c, int axis)
    {
        float layout = (c.DrawSizeAxis(axis) + Of(c.Margin, axis, false) + Of(c.Margin, axis, true)) * Math.Abs(Of(c.Scale, axis));
        float? flow = FlowPositionAxis(c, axis);
        if (flow != null) return flow.Value + layout;

        float pos = Of(c.Position, axis);
        if ((c.RelativePositionAxes & AxisFlag(axis)) != 0) pos = 0;
        float originFrac = AnchorFraction(c.Origin, axis);
        return originFrac == AnchorFraction(c.Anchor, axis) ? Math.Abs(pos) + layout : pos + (1 - originFrac) * layout;
    }
}

public class Container<T> : CompositeDrawable, IContainerEnumerable<T>, IEnumerable<T>
    where T : Drawable
{
    private List<T>? typed;
    private int typedVersion = -1;

    protected virtual Container<T> Content => this;

    public IReadOnlyList<T> Children
    {
        get
        {
            if (Content != this) return Content.Children;
            if (typed == null || typedVersion != ChildrenVersion)
            {
                typed = InternalChildren.OfType<T>().ToList();
                typedVersion = ChildrenVersion;
            }

            return typed;
        }
        set => ChildrenEnumerable = value;
    }

    public IEnumerable<T> ChildrenEnumerable
    {
        set
        {
            Clear();
            AddRange(value);
        }
    }

    public T Child
    {
        get => Children.Single();
        set
        {
            Clear();
            Add(value);
        }
    }

    public int Count => Children.Count;
    public T this[int index] => Children[index];

    public virtual void Add(T drawable)
    {
        if (Content != this && drawable != Content) Content.Add(drawable);
        else AddInternal(drawable);
    }

    public void AddRange(IEnumerable<T> range)
    {
        foreach (var d in range.ToList()) Add(d);
    }

    public virtual bool Remove(T drawable, bool disposeImmediately) =>
        Content != this ? Content.Remove(drawable, disposeImmediately) : RemoveInternal(drawable, disposeImmediately);

    public void RemoveRange(IEnumerable<T> range, bool disposeImmediately)
    {
        foreach (var d in range.ToList()) Remove(d, disposeImmediately);
    }

    public int RemoveAll(Predicate<T> match, bool disposeImmediately)
    {
        var list = Children.Where(c => match(c)).ToList();
        RemoveRange(list, disposeImmediately);
        return list.Count;
    }

    public void Clear() => Clear(true);

    public virtual void Clear(bool disposeChildren)
    {
        if (Content != this) Content.Clear(disposeChildren);
        else ClearInternal(disposeChildren);
    }

    public void ChangeChildDepth(T child, float newDepth) => child.Depth = newDepth;

    public IEnumerator<T> GetEnumerator() => Children.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class Container : Container<Drawable>
{
}
