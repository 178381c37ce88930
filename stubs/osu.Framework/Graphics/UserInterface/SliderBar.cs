// Stand-in for the engine's SliderBar: a number bindable shown as a 0..1 position, set by clicking or dragging along the bar.
using osu.Framework.Bindables;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Events;
using osuTK;

namespace osu.Framework.Graphics.UserInterface;

public abstract partial class SliderBar<T> : Container, IHasCurrentValue<T>
    where T : struct, IComparable<T>, IConvertible, IEquatable<T>
{
    private readonly BindableNumberWithCurrent<T> current = new();

    /// <summary>Space left at both ends of the bar that is not part of the value range.</summary>
    public float RangePadding { get; set; }

    public Bindable<T> Current
    {
        get => current;
        set => current.Current = value;
    }

    protected BindableNumber<T> CurrentNumber => current;

    /// <summary>The value as a fraction of the range, 0 at MinValue and 1 at MaxValue.</summary>
    protected float NormalizedValue
    {
        get
        {
            double min = current.MinValue.ToDouble(null), max = current.MaxValue.ToDouble(null);
            return max > min ? (float)((current.Value.ToDouble(null) - min) / (max - min)) : 0;
        }
    }

    protected abstract void UpdateValue(float value);

    protected override void LoadComplete()
    {
        base.LoadComplete();
        current.BindValueChanged(_ => UpdateValue(NormalizedValue), true);
    }

    protected override bool OnMouseDown(MouseDownEvent e)
    {
        setFromScreenSpace(e.ScreenSpaceMousePosition);
        return true;
    }

    protected override bool OnDragStart(DragStartEvent e) => true;

    protected override void OnDrag(DragEvent e) => setFromScreenSpace(e.ScreenSpaceMousePosition);

    private void setFromScreenSpace(Vector2 screenSpace)
    {
        if (current.Disabled) return;

        float width = DrawWidth - 2 * RangePadding;
        float fraction = width > 0 ? Math.Clamp((ToLocalSpace(screenSpace).X - RangePadding) / width, 0, 1) : 0;
        double min = current.MinValue.ToDouble(null), max = current.MaxValue.ToDouble(null);
        current.Value = (T)Convert.ChangeType(min + fraction * (max - min), typeof(T));
    }
}
