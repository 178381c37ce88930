// Stand-in for osu!framework's Drawable: geometry, layout maths, lifecycle, scheduling, transforms and input hooks.
using System.Reflection;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Transforms;
using osu.Framework.Input;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using osu.Framework.Threading;
using osu.Framework.Timing;
using osuTK;

namespace osu.Framework.Graphics;

public interface IDrawable : ITransformable
{
    Vector2 DrawSize { get; }
    CompositeDrawable? Parent { get; }
    bool IsPresent { get; }
    Quad ScreenSpaceDrawQuad { get; }
    Vector2 ToScreenSpace(Vector2 localPos);
    Vector2 ToLocalSpace(Vector2 screenSpacePos);
}

public enum LoadState
{
    NotLoaded,
    Loading,
    Ready,
    Loaded,
}

public abstract class Drawable : IDrawable, IDisposable
{
    /// <summary>Bumped by every change that can move or resize something; layout caches compare against it.</summary>
    internal static long LayoutVersion;

    private Vector2 position, size, scale = Vector2.One;
    private float rotation, alpha = 1, depth, fillAspectRatio = 1;
    private Anchor anchor = Anchor.TopLeft, origin = Anchor.TopLeft;
    private Axes relativeSizeAxes, relativePositionAxes;
    private MarginPadding margin;
    private FillMode fillMode = FillMode.Stretch;
    private ColourInfo colour = Colour4.White;
    private bool alwaysPresent;
    private Drawable? proxy;

    /// <summary>
    /// One global counter here, so any change drops every drawable's cached sizes and layouts; the
    /// engine invalidates only the affected drawables and their parents.
    /// </summary>
    protected static void Invalidate() => Interlocked.Increment(ref LayoutVersion);

    private void set<T>(ref T field, T value)
    {
        field = value;
        Invalidate();
    }

    public string Name { get; set; } = string.Empty;
    public CompositeDrawable? Parent { get; internal set; }

    public Vector2 Position { get => position; set => set(ref position, value); }
    public float X { get => position.X; set => set(ref position.X, value); }
    public float Y { get => position.Y; set => set(ref position.Y, value); }
    public virtual Vector2 Size { get => size; set => set(ref size, value); }
    public virtual float Width { get => size.X; set => set(ref size.X, value); }
    public virtual float Height { get => size.Y; set => set(ref size.Y, value); }
    public Vector2 Scale { get => scale; set => set(ref scale, value); }
    public float Rotation { get => rotation; set => set(ref rotation, value); }
    public float Alpha { get => alpha; set => set(ref alpha, value); }
    public ColourInfo Colour { get => colour; set => colour = value; }
    public Anchor Anchor { get => anchor; set => set(ref anchor, value); }
    public Anchor Origin { get => origin; set => set(ref origin, value); }
    /// <summary>An axis that becomes relative with a size of 0 gets 1, so it fills the parent.</summary>
    public Axes RelativeSizeAxes
    {
        get => relativeSizeAxes;
        set
        {
            if ((value & Axes.X) != 0 && (relativeSizeAxes & Axes.X) == 0 && size.X == 0) size.X = 1;
            if ((value & Axes.Y) != 0 && (relativeSizeAxes & Axes.Y) == 0 && size.Y == 0) size.Y = 1;
            if (relativeSizeAxes == value) return;
            set(ref relativeSizeAxes, value);
            OnSizingChanged();
        }
    }

    /// <summary>Called when the relative or auto-sized axes change.</summary>
    protected virtual void OnSizingChanged()
    {
    }
    public Axes RelativePositionAxes { get => relativePositionAxes; set => set(ref relativePositionAxes, value); }
    public MarginPadding Margin { get => margin; set => set(ref margin, value); }
    public FillMode FillMode { get => fillMode; set => set(ref fillMode, value); }
    public float FillAspectRatio { get => fillAspectRatio; set => set(ref fillAspectRatio, value); }
    public bool AlwaysPresent { get => alwaysPresent; set => set(ref alwaysPresent, value); }

    public float Depth
    {
        get => depth;
        set
        {
            depth = value;
            // Here a child's depth can change in place and its parent re-sorts; the engine throws
            // while the drawable is in a parent and expects the parent's ChangeChildDepth.
            Parent?.SortInternal();
            Invalidate();
        }
    }

    public virtual bool IsPresent => AlwaysPresent || (Alpha > 0.0001f && Scale.X != 0 && Scale.Y != 0);

    // ---- layout maths (per axis, so an auto-sized axis never asks the other one) ----

    private long sizeVersion = -1;
    private readonly float[] sizeCache = new float[2];
    private readonly bool[] computing = new bool[2];

    internal static float Of(Vector2 v, int axis) => axis == 0 ? v.X : v.Y;
    internal static float Of(MarginPadding m, int axis, bool trailing) => axis == 0 ? (trailing ? m.Right : m.Left) : (trailing ? m.Bottom : m.Top);
    internal static Axes AxisFlag(int axis) => axis == 0 ? Axes.X : Axes.Y;

    internal static float AnchorFraction(Anchor a, int axis) => axis == 0
        ? ((a & Anchor.x1) != 0 ? 0.5f : (a & Anchor.x2) != 0 ? 1 : 0)
        : ((a & Anchor.y1) != 0 ? 0.5f : (a & Anchor.y2) != 0 ? 1 : 0);

    internal float DrawSizeAxis(int axis)
    {
        long v = Interlocked.Read(ref LayoutVersion);
        if (sizeVersion != v)
        {
            sizeVersion = v;
            sizeCache[0] = sizeCache[1] = float.NaN;
        }

        if (!float.IsNaN(sizeCache[axis])) return sizeCache[axis];
        if (computing[axis]) return 0;

        computing[axis] = true;
        try
        {
            float r = ComputeDrawSize(axis);
            if (sizeVersion == v) sizeCache[axis] = r;
            return r;
        }
        finally
        {
            computing[axis] = false;
        }
    }

    private protected virtual float ComputeDrawSize(int axis)
    {
        float s = Of(Size, axis);
        if ((RelativeSizeAxes & AxisFlag(axis)) == 0) return s;

        float factor = Parent?.ChildSizeAxis(axis) ?? 1;
        s *= factor;

        if (RelativeSizeAxes == Axes.Both && FillMode != FillMode.Stretch && FillAspectRatio > 0)
        {
            int other = 1 - axis;
            float o = Of(Size, other) * (Parent?.ChildSizeAxis(other) ?? 1);
            float ratio = axis == 0 ? FillAspectRatio : 1 / FillAspectRatio;
            float fromOther = o * ratio;
            s = FillMode == FillMode.Fit ? Math.Min(s, fromOther) : Math.Max(s, fromOther);
        }

        return s - (Of(Margin, axis, false) + Of(Margin, axis, true));
    }

    public Vector2 DrawSize => new Vector2(DrawWidth, DrawHeight);
    public float DrawWidth => DrawSizeAxis(0);
    public float DrawHeight => DrawSizeAxis(1);

    /// <summary>The local point that sits on the anchor (the origin), measured from the top-left of the draw rectangle.</summary>
    internal float OriginAxis(int axis) =>
        AnchorFraction(Origin, axis) * (DrawSizeAxis(axis) + Of(Margin, axis, false) + Of(Margin, axis, true)) - Of(Margin, axis, false);

    public Vector2 OriginPosition => new Vector2(OriginAxis(0), OriginAxis(1));

    /// <summary>Where the origin lands in the parent's child space, without the parent's padding.</summary>
    internal float PlacementAxis(int axis, bool ignoreAnchor = false)
    {
        if (Parent == null) return Of(Position, axis);

        float? flow = Parent.FlowPositionAxis(this, axis);
        if (flow != null) return flow.Value + (Of(Margin, axis, false) + OriginAxis(axis)) * Of(Scale, axis);

        float pos = Of(Position, axis);
        if ((RelativePositionAxes & AxisFlag(axis)) != 0) pos *= Parent.ChildSizeAxis(axis);
        if (!ignoreAnchor) pos += AnchorFraction(Anchor, axis) * Parent.ChildSizeAxis(axis);
        return pos;
    }

    public Vector2 DrawPosition => new Vector2(PlacementAxis(0), PlacementAxis(1));

    private static Vector2 rotate(Vector2 v, float degrees)
    {
        if (degrees == 0) return v;
        float r = MathF.PI * degrees / 180, c = MathF.Cos(r), s = MathF.Sin(r);
        return new Vector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
    }

    public Vector2 ToParentSpace(Vector2 local)
    {
        // Only scale and rotation map to parent space here; the engine's Drawable also has Shear,
        // which this stub leaves out.
        var v = rotate((local - OriginPosition) * Scale, Rotation) + DrawPosition;
        if (Parent != null) v += Parent.ChildOffset;
        return v;
    }

    public Vector2 FromParentSpace(Vector2 p)
    {
        var v = p - DrawPosition;
        if (Parent != null) v -= Parent.ChildOffset;
        v = rotate(v, -Rotation);

        return new Vector2(Scale.X == 0 ? 0 : v.X / Scale.X, Scale.Y == 0 ? 0 : v.Y / Scale.Y) + OriginPosition;
    }

    public Vector2 ToScreenSpace(Vector2 localPos)
    {
        var p = ToParentSpace(localPos);
        return Parent == null ? p : Parent.ToScreenSpace(p);
    }

    public Vector2 ToLocalSpace(Vector2 screenSpacePos) => FromParentSpace(Parent == null ? screenSpacePos : Parent.ToLocalSpace(screenSpacePos));

    public Quad ToLocalSpace(Quad q) => new Quad(ToLocalSpace(q.TopLeft), ToLocalSpace(q.TopRight), ToLocalSpace(q.BottomLeft), ToLocalSpace(q.BottomRight));

    public Vector2 ToSpaceOfOtherDrawable(Vector2 input, IDrawable other) => other == this ? input : other.ToLocalSpace(ToScreenSpace(input));

    public virtual Quad ScreenSpaceDrawQuad
    {
        get
        {
            var s = DrawSize;
            return new Quad(ToScreenSpace(Vector2.Zero), ToScreenSpace(new Vector2(s.X, 0)), ToScreenSpace(new Vector2(0, s.Y)), ToScreenSpace(s));
        }
    }

    public virtual bool Contains(Vector2 screenSpacePos)
    {
        var p = ToLocalSpace(screenSpacePos);
        var s = DrawSize;
        return p.X >= 0 && p.Y >= 0 && p.X <= s.X && p.Y <= s.Y;
    }

    public virtual bool ReceivePositionalInputAt(Vector2 screenSpacePos) => Contains(screenSpacePos);

    // ---- tree ----

    public T? FindClosestParent<T>() where T : class
    {
        for (var p = Parent; p != null; p = p.Parent)
            if (p is T t) return t;
        return null;
    }

    public InputManager? GetContainingInputManager() => this as InputManager ?? FindClosestParent<InputManager>();

    public static Drawable Empty() => new EmptyDrawable();

    private class EmptyDrawable : Drawable
    {
    }

    public Drawable CreateProxy() => proxy = new ProxyDrawable(this);

    /// <summary>
    /// This proxy only holds its original; in the engine a proxy draws the original at the proxy's
    /// place in the tree instead of at its own.
    /// </summary>
    public class ProxyDrawable : Drawable
    {
        public Drawable Original { get; }
        public ProxyDrawable(Drawable original) => Original = original;
    }

    // ---- lifecycle and dependency injection ----

    public LoadState LoadState { get; private set; }
    public bool IsLoaded => LoadState >= LoadState.Loaded;
    public bool IsDisposed { get; private set; }

    protected internal IReadOnlyDependencyContainer Dependencies { get; private set; } = null!;

    public event Action<Drawable>? OnLoadComplete;
    public event Action<Drawable>? OnDispose;

    /// <summary>Injects dependencies from the parent's container, runs the load methods and loads the children.</summary>
    internal void Load(IReadOnlyDependencyContainer parentDependencies)
    {
        if (LoadState != LoadState.NotLoaded) return;
        LoadState = LoadState.Loading;
        Dependencies = CreateChildDependencies(parentDependencies);
        DependencyActivator.Activate(this, Dependencies);
        LoadChildren();
        LoadState = LoadState.Ready;
    }

    private protected virtual void LoadChildren()
    {
    }

    protected virtual IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
    {
        var deps = new DependencyContainer(parent);
        DependencyActivator.CacheMembers(this, deps);
        return deps;
    }

    protected virtual void LoadComplete()
    {
    }

    protected virtual void Update()
    {
    }

    protected virtual void UpdateAfterChildren()
    {
    }

    /// <summary>Runs one frame of this drawable and its subtree. False if it is not loaded yet.</summary>
    internal bool UpdateSubTree()
    {
        if (IsDisposed || LoadState < LoadState.Ready) return false;

        customClock?.ProcessFrame();

        if (LoadState == LoadState.Ready)
        {
            LoadState = LoadState.Loaded;
            LoadComplete();
            OnLoadComplete?.Invoke(this);
        }

        scheduler?.Update();
        UpdateTransforms();
        Update();
        UpdateChildren();
        UpdateAfterChildren();
        schedulerAfterChildren?.Update();
        return true;
    }

    private protected virtual void UpdateChildren()
    {
    }

    public double LifetimeEnd { get; set; } = double.MaxValue;

    /// <summary>Removes the drawable from its parent once its transforms have finished.</summary>
    public virtual void Expire(bool calculateLifetimeStart = false) => LifetimeEnd = LatestTransformEndTime;

    public void RemoveAndDisposeImmediately()
    {
        if (Parent != null) Parent.RemoveInternal(this, true);
        else Dispose();
    }

    public void Dispose()
    {
        if (IsDisposed) return;
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool isDisposing)
    {
        if (IsDisposed) return;
        IsDisposed = true;
        OnDispose?.Invoke(this);
        OnLoadComplete = null;
        transforms.Clear();
        scheduler?.CancelDelayedTasks();
    }

    public virtual void Show() => this.FadeIn();
    public virtual void Hide() => this.FadeOut();

    // ---- clock and scheduling ----

    private IFrameBasedClock? customClock;
    internal IFrameBasedClock? RootClock;

    public IFrameBasedClock Clock
    {
        get => customClock ?? RootClock ?? Parent?.Clock!;
        set
        {
            customClock = value;
            scheduler?.UpdateClock(timeSource);
        }
    }

    public double Time => Clock?.CurrentTime ?? 0;

    private DrawableTime? timeSourceInstance;
    private IClock timeSource => timeSourceInstance ??= new DrawableTime(this);

    private class DrawableTime : IClock
    {
        private readonly Drawable d;
        public DrawableTime(Drawable d) => this.d = d;
        public double CurrentTime => d.Time;
        public double Rate => d.Clock?.Rate ?? 1;
        public bool IsRunning => d.Clock?.IsRunning ?? true;
    }

    private Scheduler? scheduler, schedulerAfterChildren;

    protected internal Scheduler Scheduler => scheduler ??= new Scheduler(timeSource);
    protected internal Scheduler SchedulerAfterChildren => schedulerAfterChildren ??= new Scheduler(timeSource);

    protected internal ScheduledDelegate? Schedule(Action action) => Scheduler.Add(action);
    protected internal ScheduledDelegate? Schedule<T>(Action<T> action, T data) => Scheduler.Add(action, data);
    protected ScheduledDelegate? ScheduleAfterChildren(Action action) => SchedulerAfterChildren.Add(action);
    protected ScheduledDelegate? ScheduleAfterChildren<T>(Action<T> action, T data) => SchedulerAfterChildren.Add(action, data);

    // ---- transforms: each lands its end value at its end time ----

    private readonly List<Transform> transforms = new List<Transform>();
    private double? absoluteSequenceStart;
    private double sequenceDelay;
    internal List<Transform>? Recording;

    internal double TransformStartTime => (absoluteSequenceStart ?? Time) + sequenceDelay;

    public double LatestTransformEndTime => transforms.Count == 0 ? TransformStartTime : Math.Max(TransformStartTime, transforms.Max(t => t.EndTime));

    public IDisposable BeginAbsoluteSequence(double time)
    {
        var (oldStart, oldDelay) = (absoluteSequenceStart, sequenceDelay);
        absoluteSequenceStart = time;
        sequenceDelay = 0;
        return new Restore(() => (absoluteSequenceStart, sequenceDelay) = (oldStart, oldDelay));
    }

    private sealed class Restore : IDisposable
    {
        private Action? a;
        public Restore(Action a) => this.a = a;

        public void Dispose()
        {
            a?.Invoke();
            a = null;
        }
    }

    internal void AddTransform(Transform t)
    {
        Recording?.Add(t);
        if (t.TargetMember != null)
            transforms.RemoveAll(o => o.TargetMember == t.TargetMember && o.EndTime > t.StartTime);

        if (t.EndTime <= Time && t.LoopPeriod <= 0 && Recording == null)
        {
            t.Apply();
            return;
        }

        transforms.Add(t);
    }

    internal void KeepTransform(Transform t)
    {
        if (!transforms.Contains(t)) transforms.Add(t);
    }

    internal void UpdateTransforms()
    {
        double now = Time;
        for (int guard = 0; guard < 10000; guard++)
        {
            Transform? next = null;
            foreach (var t in transforms)
                if (t.EndTime <= now && (next == null || t.EndTime < next.EndTime || (t.EndTime == next.EndTime && t.Order < next.Order)))
                    next = t;
            if (next == null) return;

            if (next.LoopPeriod > 0)
            {
                next.StartTime += next.LoopPeriod;
                next.EndTime += next.LoopPeriod;
                if (next.EndTime <= now)
                {
                    double skip = Math.Floor((now - next.EndTime) / next.LoopPeriod) * next.LoopPeriod;
                    next.StartTime += skip;
                    next.EndTime += skip;
                }
            }
            else
                transforms.Remove(next);

            next.Apply();
        }
    }

    /// <summary>Sets the property or field (public or not) named <paramref name="propertyOrField"/> at the end of the duration.</summary>
    public TransformSequence<Drawable> TransformTo<TValue>(string propertyOrField, TValue newValue, double duration = 0, Easing easing = Easing.None) =>
        new TransformSequence<Drawable>(this).TransformTo(propertyOrField, newValue, duration, easing);

    public void ClearTransforms(bool propagateChildren = false, string? targetMember = null)
    {
        transforms.RemoveAll(t => targetMember == null || t.TargetMember == targetMember);
        if (propagateChildren && this is CompositeDrawable c)
            foreach (var child in c.InternalChildren)
                child.ClearTransforms(true, targetMember);
    }

    public void FinishTransforms(bool propagateChildren = false, string? targetMember = null)
    {
        foreach (var t in transforms.Where(t => targetMember == null || t.TargetMember == targetMember).OrderBy(t => t.EndTime).ThenBy(t => t.Order).ToList())
        {
            transforms.Remove(t);
            t.Apply();
        }

        if (propagateChildren && this is CompositeDrawable c)
            foreach (var child in c.InternalChildren)
                child.FinishTransforms(true, targetMember);
    }

    // ---- input ----

    public bool IsHovered { get; internal set; }
    public bool HasFocus { get; internal set; }

    public virtual bool AcceptsFocus => false;
    public virtual bool RequestsFocus => false;
    public virtual bool HandlePositionalInput => handlerInfo.positional;
    public virtual bool HandleNonPositionalInput => handlerInfo.nonPositional;
    public virtual bool PropagatePositionalInputSubTree => IsPresent;
    public virtual bool PropagateNonPositionalInputSubTree => IsPresent;

    private static readonly Dictionary<Type, (bool positional, bool nonPositional)> handlerCache = new Dictionary<Type, (bool, bool)>();

    private static readonly string[] positionalHandlers =
        { nameof(OnClick), nameof(OnHover), nameof(OnHoverLost), nameof(OnMouseDown), nameof(OnMouseUp), nameof(OnMouseMove), nameof(OnDragStart), nameof(OnDrag), nameof(OnDragEnd), nameof(OnScroll) };

    private static readonly string[] nonPositionalHandlers =
    {
        nameof(OnKeyDown), nameof(OnKeyUp), nameof(OnFocus), nameof(OnFocusLost), nameof(OnJoystickPress), nameof(OnJoystickRelease), nameof(OnJoystickAxisMove), nameof(OnMidiDown),
        nameof(OnTabletPenButtonPress), nameof(OnTabletAuxiliaryButtonPress),
    };

    private (bool positional, bool nonPositional) handlerInfo
    {
        get
        {
            var type = GetType();
            lock (handlerCache)
            {
                if (handlerCache.TryGetValue(type, out var v)) return v;

                bool overrides(string name) => type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)?.DeclaringType != typeof(Drawable);
                v = (positionalHandlers.Any(overrides) || this is IHasTooltip,
                    nonPositionalHandlers.Any(overrides) || type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IKeyBindingHandler<>)));
                return handlerCache[type] = v;
            }
        }
    }

    /// <summary>Whether this type overrides OnClick or OnMouseDown.</summary>
    internal bool HandlesClicks
    {
        get
        {
            var t = GetType();
            return t.GetMethod(nameof(OnClick), BindingFlags.Instance | BindingFlags.NonPublic)?.DeclaringType != typeof(Drawable)
                   || t.GetMethod(nameof(OnMouseDown), BindingFlags.Instance | BindingFlags.NonPublic)?.DeclaringType != typeof(Drawable);
        }
    }

    /// <summary>Sends an event to this drawable's handler. True if handled.</summary>
    public bool TriggerEvent(UIEvent e)
    {
        e.Target = this;
        return Handle(e);
    }

    protected virtual bool Handle(UIEvent e)
    {
        switch (e)
        {
            case ClickEvent c: return OnClick(c);
            case HoverEvent h: return OnHover(h);
            case HoverLostEvent h: OnHoverLost(h); return false;
            case MouseDownEvent m: return OnMouseDown(m);
            case MouseUpEvent m: OnMouseUp(m); return false;
            case MouseMoveEvent m: return OnMouseMove(m);
            case DragStartEvent d: return OnDragStart(d);
            case DragEvent d: OnDrag(d); return false;
            case DragEndEvent d: OnDragEnd(d); return false;
            case ScrollEvent s: return OnScroll(s);
            case KeyDownEvent k: return OnKeyDown(k);
            case KeyUpEvent k: OnKeyUp(k); return false;
            case FocusEvent f: OnFocus(f); return false;
            case FocusLostEvent f: OnFocusLost(f); return false;
            case JoystickPressEvent j: return OnJoystickPress(j);
            case JoystickReleaseEvent j: OnJoystickRelease(j); return false;
            case JoystickAxisMoveEvent j: return OnJoystickAxisMove(j);
            case MidiDownEvent m: return OnMidiDown(m);
            case TabletPenButtonPressEvent t: return OnTabletPenButtonPress(t);
            case TabletAuxiliaryButtonPressEvent t: return OnTabletAuxiliaryButtonPress(t);
            default: return false;
        }
    }

    protected virtual bool OnClick(ClickEvent e) => false;
    protected virtual bool OnHover(HoverEvent e) => false;
    protected virtual void OnHoverLost(HoverLostEvent e) { }
    protected virtual bool OnMouseDown(MouseDownEvent e) => false;
    protected virtual void OnMouseUp(MouseUpEvent e) { }
    protected virtual bool OnMouseMove(MouseMoveEvent e) => false;
    protected virtual bool OnDragStart(DragStartEvent e) => false;
    protected virtual void OnDrag(DragEvent e) { }
    protected virtual void OnDragEnd(DragEndEvent e) { }
    protected virtual bool OnScroll(ScrollEvent e) => false;
    protected virtual bool OnKeyDown(KeyDownEvent e) => false;
    protected virtual void OnKeyUp(KeyUpEvent e) { }
    protected virtual void OnFocus(FocusEvent e) { }
    protected virtual void OnFocusLost(FocusLostEvent e) { }
    protected virtual bool OnJoystickPress(JoystickPressEvent e) => false;
    protected virtual void OnJoystickRelease(JoystickReleaseEvent e) { }
    protected virtual bool OnJoystickAxisMove(JoystickAxisMoveEvent e) => false;
    protected virtual bool OnMidiDown(MidiDownEvent e) => false;
    protected virtual bool OnTabletPenButtonPress(TabletPenButtonPressEvent e) => false;
    protected virtual bool OnTabletAuxiliaryButtonPress(TabletAuxiliaryButtonPressEvent e) => false;

    public override string ToString() => string.IsNullOrEmpty(Name) ? GetType().Name : $"{Name} ({GetType().Name})";
}

public static class DrawableExtensions
{
    public static T With<T>(this T drawable, Action<T> adjustment)
    {
        adjustment(drawable);
        return drawable;
    }
}
