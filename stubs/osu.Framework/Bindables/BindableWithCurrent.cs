// Stand-in for the engine's BindableWithCurrent<T> and BindableNumberWithCurrent<T>: bindables whose Current rebinds them.
using osu.Framework.Graphics.UserInterface;

namespace osu.Framework.Bindables;

public class BindableWithCurrent<T> : Bindable<T>, IHasCurrentValue<T>
{
    public BindableWithCurrent()
        : this(default!)
    {
    }

    public BindableWithCurrent(T defaultValue)
        : base(defaultValue)
    {
    }

    private Bindable<T>? currentBound;

    public Bindable<T> Current
    {
        get => this;
        set
        {
            ArgumentNullException.ThrowIfNull(value);
            if (currentBound != null) UnbindFrom(currentBound);
            BindTo(currentBound = value);
        }
    }
}

public class BindableNumberWithCurrent<T> : BindableNumber<T>, IHasCurrentValue<T>
    where T : struct, IComparable<T>, IConvertible, IEquatable<T>
{
    public BindableNumberWithCurrent()
        : this(default)
    {
    }

    public BindableNumberWithCurrent(T defaultValue)
        : base(defaultValue)
    {
    }

    private Bindable<T>? currentBound;

    public Bindable<T> Current
    {
        get => this;
        set
        {
            ArgumentNullException.ThrowIfNull(value);
            if (currentBound != null) UnbindFrom(currentBound);
            BindTo(currentBound = value);
        }
    }
}
