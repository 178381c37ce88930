// Stand-in for osu!framework's layout containers: flows, grid, circular, clickable, visibility and overlay containers.
using osu.Framework.Bindables;
using osu.Framework.Input.Events;
using osuTK;

namespace osu.Framework.Graphics.Containers;

public enum FillDirection
{
    Full,
    Horizontal,
    Vertical,
}

public enum Visibility
{
    Hidden,
    Visible,
}

public enum GridSizeMode
{
    Distributed,
    Relative,
    Absolute,
    AutoSize,
}

public abstract class FlowContainer<T> : Container<T>
    where T : Drawable
{
    private readonly Dictionary<Drawable, float> layoutPositions = new Dictionary<Drawable, float>();
    private long layoutVersion = -1;
    private Dictionary<Drawable, Vector2>? layout;
    private bool computingLayout;

    /// <summary>
    /// Stored but not used in this stub: children move to a new layout position at once, where the
    /// engine animates the move over LayoutDuration with LayoutEasing.
    /// </summary>
    public double LayoutDuration { get; set; }
    public Easing LayoutEasing { get; set; }

    public void Insert(int position, T drawable)
    {
        Add(drawable);
        SetLayoutPosition(drawable, position);
    }

    public void SetLayoutPosition(Drawable drawable, float position)
    {
        layoutPositions[drawable] = position;
        Invalidate();
    }

    public float GetLayoutPosition(Drawable drawable) => layoutPositions.GetValueOrDefault(drawable);

    /// <summary>Present children in layout order: layout position, then draw order.</summary>
    public IEnumerable<Drawable> FlowingChildren =>
        InternalChildren.Select((c, i) => (c, i)).Where(x => x.c.IsPresent).OrderBy(x => GetLayoutPosition(x.c)).ThenBy(x => x.i).Select(x => x.c);

    /// <summary>Which axes the flow positions children on.</summary>
    private protected abstract Axes FlowAxes { get; }

    /// <summary>Top-left of each flowing child's layout rectangle, in child space.</summary>
    private protected abstract Dictionary<Drawable, Vector2> ComputeLayout();

    internal override float? FlowPositionAxis(Drawable child, int axis)
    {
        if ((FlowAxes & AxisFlag(axis)) == 0) return null;

        long v = Interlocked.Read(ref LayoutVersion);
        if (layout == null || layoutVersion != v)
        {
            if (computingLayout) return 0;
            computingLayout = true;
            try
            {
                layout = ComputeLayout();
                layoutVersion = v;
            }
            finally
            {
                computingLayout = false;
            }
        }

        return layout.TryGetValue(child, out var p) ? Of(p, axis) : 0;
    }
}

public class FillFlowContainer<T> : FlowContainer<T>
    where T : Drawable
{
    private FillDirection direction = FillDirection.Full;
    private Vector2 spacing;

    public FillDirection Direction
    {
        get => direction;
        set
        {
            direction = value;
            Invalidate();
        }
    }

    public Vector2 Spacing
    {
        get => spacing;
        set
        {
            spacing = value;
            Invalidate();
        }
    }

    protected virtual bool ForceNewRow(Drawable child) => false;

    private protected override Axes FlowAxes => Direction switch
    {
        FillDirection.Horizontal => Axes.X,
        FillDirection.Vertical => Axes.Y,
        _ => Axes.Both,
    };

    private protected override Dictionary<Drawable, Vector2> ComputeLayout()
    {
        var result = new Dictionary<Drawable, Vector2>();
        float x = 0, y = 0, rowHeight = 0;
        bool rowEmpty = true;
        float maxWidth = Direction == FillDirection.Full && (AutoSizeAxes & Axes.X) == 0 ? ChildSizeAxis(0) : float.MaxValue;

        foreach (var c in FlowingChildren)
        {
            float w = Direction == FillDirection.Vertical ? 0 : (c.DrawSizeAxis(0) + c.Margin.TotalHorizontal) * Math.Abs(c.Scale.X);
            float h = Direction == FillDirection.Horizontal ? 0 : (c.DrawSizeAxis(1) + c.Margin.TotalVertical) * Math.Abs(c.Scale.Y);

            switch (Direction)
            {
                case FillDirection.Horizontal:
                    result[c] = new Vector2(x, 0);
                    x += w + Spacing.X;
                    break;

                case FillDirection.Vertical:
                    result[c] = new Vector2(0, y);
                    y += h + Spacing.Y;
                    break;

                default:
                    if (!rowEmpty && (x + w > maxWidth + 0.01f || ForceNewRow(c)))
                    {
                        x = 0;
                        y += rowHeight + Spacing.Y;
                        rowHeight = 0;
                    }

                    result[c] = new Vector2(x, y);
                    x += w + Spacing.X;
                    rowHeight = Math.Max(rowHeight, h);
                    rowEmpty = false;
                    break;
            }
        }

        return result;
    }
}

public class FillFlowContainer : FillFlowContainer<Drawable>
{
}

public class Dimension
{
    public readonly GridSizeMode Mode;
    public readonly float Size;
    public readonly float MinSize;
    public readonly float MaxSize;

    public Dimension(GridSizeMode mode = GridSizeMode.Distributed, float size = 0, float minSize = 0, float maxSize = float.MaxValue)
    {
        Mode = mode;
        Size = size;
        MinSize = minSize;
        MaxSize = maxSize;
    }
}

/// <summary>Lays out rows and columns of drawables, each in a cell sized by its row and column dimensions.</summary>
public class GridContainer : CompositeDrawable
{
    private Drawable?[][] content = Array.Empty<Drawable?[]>();
    private Dimension[] rowDimensions = Array.Empty<Dimension>(), columnDimensions = Array.Empty<Dimension>();
    private readonly Dictionary<CellContainer, (int row, int col)> cells = new Dictionary<CellContainer, (int, int)>();

    public Drawable?[][] Content
    {
        get => content;
        set
        {
            content = value ?? Array.Empty<Drawable?[]>();
            ClearInternal(false);
            foreach (var c in cells.Keys) c.Clear(false);
            cells.Clear();
            for (int r = 0; r < content.Length; r++)
            for (int c = 0; c < (content[r]?.Length ?? 0); c++)
            {
                var cell = new CellContainer(this);
                cells[cell] = (r, c);
                if (content[r]![c] is Drawable d) cell.Add(d);
                AddInternal(cell);
            }
        }
    }

    public Dimension[] RowDimensions
    {
        get => rowDimensions;
        set
        {
            rowDimensions = value ?? Array.Empty<Dimension>();
            Invalidate();
        }
    }

    public Dimension[] ColumnDimensions
    {
        get => columnDimensions;
        set
        {
            columnDimensions = value ?? Array.Empty<Dimension>();
            Invalidate();
        }
    }

    private int count(int axis) => axis == 0 ? content.Max(r => r?.Length ?? 0) : content.Length;

    /// <summary>Sizes of the columns (axis 0) or rows (axis 1).</summary>
    private float[] sizes(int axis)
    {
        int n = content.Length == 0 ? 0 : count(axis);
        var dims = axis == 0 ? columnDimensions : rowDimensions;
        var result = new float[n];
        float total = (AutoSizeAxes & AxisFlag(axis)) != 0 ? 0 : ChildSizeAxis(axis);
        float used = 0;
        int distributed = 0;
        Dimension dim(int i) => i < dims.Length ? dims[i] : new Dimension();

        for (int i = 0; i < n; i++)
        {
            var d = dim(i);
            switch (d.Mode)
            {
                case GridSizeMode.Absolute:
                    result[i] = d.Size;
                    break;

                case GridSizeMode.Relative:
                    result[i] = d.Size * total;
                    break;

                case GridSizeMode.AutoSize:
                    result[i] = cells.Where(c => (axis == 0 ? c.Value.col : c.Value.row) == i)
                                     .SelectMany(c => c.Key.Children)
                                     .Where(c => c.IsPresent && (c.RelativeSizeAxes & AxisFlag(axis)) == 0)
                                     .Select(c => c.Parent!.ExtentOf(c, axis))
                                     .DefaultIfEmpty(0).Max();
                    break;

                default:
                    distributed++;
                    continue;
            }

            result[i] = Math.Clamp(result[i], d.MinSize, d.MaxSize);
            used += result[i];
        }

        if (distributed > 0)
        {
            float each = Math.Max(0, total - used) / distributed;
            for (int i = 0; i < n; i++)
                if (dim(i) is { Mode: GridSizeMode.Distributed } d)
                    result[i] = Math.Clamp(each, d.MinSize, d.MaxSize);
        }

        return result;
    }

    internal float CellSize(CellContainer cell, int axis)
    {
        var (r, c) = cells[cell];
        return sizes(axis)[axis == 0 ? c : r];
    }

    internal override float? FlowPositionAxis(Drawable child, int axis)
    {
        if (child is not CellContainer cell || !cells.TryGetValue(cell, out var rc)) return null;
        return sizes(axis).Take(axis == 0 ? rc.col : rc.row).Sum();
    }

    private protected override float ComputeDrawSize(int axis)
    {
        if ((AutoSizeAxes & AxisFlag(axis)) == 0) return base.ComputeDrawSize(axis);
        return sizes(axis).Sum() + Of(Padding, axis, false) + Of(Padding, axis, true);
    }

    internal class CellContainer : Container
    {
        private readonly GridContainer grid;
        public CellContainer(GridContainer grid) => this.grid = grid;

        private protected override float ComputeDrawSize(int axis) => grid.CellSize(this, axis);
    }
}

/// <summary>
/// Empty here; the engine's CircularContainer turns on masking and sets its corner radius to half
/// its smaller side, so children are clipped to a circle or capsule.
/// </summary>
public class CircularContainer : Container
{
}

public class ClickableContainer : Container
{
    public Action? Action { get; set; }
    public readonly BindableBool Enabled = new BindableBool(true);

    protected override bool OnClick(ClickEvent e)
    {
        // With no action the click goes on to the drawables behind (a popover container opens the button's popover).
        if (Action == null) return false;
        if (Enabled.Value) Action();
        return true;
    }

    public void TriggerClick() => TriggerEvent(new ClickEvent(GetContainingInputManager()?.CurrentState ?? new Input.States.InputState(), osuTK.Input.MouseButton.Left));
}

public abstract class VisibilityContainer : Container
{
    public readonly Bindable<Visibility> State = new Bindable<Visibility>();

    protected virtual bool StartHidden => State.Value == Visibility.Hidden;

    protected override void LoadComplete()
    {
        if (StartHidden)
        {
            PopOut();
            FinishTransforms(true);
        }

        State.BindValueChanged(e =>
        {
            if (e.NewValue == Visibility.Visible) PopIn();
            else PopOut();
        }, !StartHidden);
        base.LoadComplete();
    }

    public override void Show() => State.Value = Visibility.Visible;
    public override void Hide() => State.Value = Visibility.Hidden;

    protected abstract void PopIn();
    protected abstract void PopOut();
}

/// <summary>
/// Empty here; the engine's OverlayContainer also stops positional input from passing through to
/// drawables behind it while it is shown.
/// </summary>
public abstract class OverlayContainer : VisibilityContainer
{
}

/// <summary>
/// Empty here; the engine's version takes the window's safe-area padding and passes it to the
/// safe-area containers nested in it.
/// </summary>
public class SafeAreaDefiningContainer : Container
{
}
