// Stand-in for the engine's BindableNumber<T> and its closed forms: a bindable clamped to MinValue/MaxValue and rounded to Precision.
namespace osu.Framework.Bindables;

public class BindableNumber<T> : Bindable<T>
    where T : struct, IComparable<T>, IConvertible, IEquatable<T>
{
    private T minValue = limit(true);
    private T maxValue = limit(false);
    private T precision = defaultPrecision;

    public BindableNumber()
        : this(default)
    {
    }

    public BindableNumber(T defaultValue)
        : base(defaultValue)
    {
    }

    public T MinValue
    {
        get => minValue;
        set => setLimits(value, maxValue, precision, null);
    }

    public T MaxValue
    {
        get => maxValue;
        set => setLimits(minValue, value, precision, null);
    }

    public T Precision
    {
        get => precision;
        set
        {
            if (value.ToDouble(null) <= 0) throw new ArgumentOutOfRangeException(nameof(Precision), "Must be greater than 0.");
            setLimits(minValue, maxValue, value, null);
        }
    }

    public bool HasDefinedRange => !minValue.Equals(limit(true)) || !maxValue.Equals(limit(false));

    /// <summary>
    /// Limits change here without raising the MinValueChanged, MaxValueChanged or PrecisionChanged
    /// events that the engine's BindableNumber&lt;T&gt; offers.
    /// </summary>
    private void setLimits(T min, T max, T prec, BindableNumber<T>? source)
    {
        if (min.Equals(minValue) && max.Equals(maxValue) && prec.Equals(precision)) return;

        minValue = min;
        maxValue = max;
        precision = prec;
        foreach (var b in Bindings.ToArray())
            if (b != source && b is BindableNumber<T> n) n.setLimits(min, max, prec, this);
        SetValue(Value, null);
    }

    protected override T CoerceValue(T v)
    {
        if (!precision.Equals(defaultPrecision))
        {
            double p = precision.ToDouble(null), d = v.ToDouble(null);
            double rounded;
            try
            {
                rounded = (double)(Math.Round((decimal)d / (decimal)p) * (decimal)p);
            }
            catch (OverflowException)
            {
                rounded = Math.Round(d / p) * p;
            }

            v = (T)Convert.ChangeType(rounded, typeof(T));
        }

        if (v.CompareTo(minValue) < 0) v = minValue;
        if (v.CompareTo(maxValue) > 0) v = maxValue;
        return v;
    }

    protected override void CopyFrom(Bindable<T> other)
    {
        // A target without range or precision of its own (a plain setting) leaves this one's in place.
        if (other is BindableNumber<T> n)
            setLimits(n.HasDefinedRange ? n.minValue : minValue, n.HasDefinedRange ? n.maxValue : maxValue, n.precision.Equals(defaultPrecision) ? precision : n.precision, n);
        base.CopyFrom(other);
    }

    private static T limit(bool min) => Type.GetTypeCode(typeof(T)) switch
    {
        TypeCode.Int32 => (T)(object)(min ? int.MinValue : int.MaxValue),
        TypeCode.Int64 => (T)(object)(min ? long.MinValue : long.MaxValue),
        TypeCode.Single => (T)(object)(min ? float.MinValue : float.MaxValue),
        TypeCode.Double => (T)(object)(min ? double.MinValue : double.MaxValue),
        TypeCode.Int16 => (T)(object)(min ? short.MinValue : short.MaxValue),
        TypeCode.Byte => (T)(object)(min ? byte.MinValue : byte.MaxValue),
        TypeCode.UInt32 => (T)(object)(min ? uint.MinValue : uint.MaxValue),
        TypeCode.UInt64 => (T)(object)(min ? ulong.MinValue : ulong.MaxValue),
        TypeCode.Decimal => (T)(object)(min ? decimal.MinValue : decimal.MaxValue),
        _ => throw new NotSupportedException($"{typeof(T)} is not a number type.")
    };

    private static readonly T defaultPrecision = Type.GetTypeCode(typeof(T)) switch
    {
        TypeCode.Single => (T)(object)float.Epsilon,
        TypeCode.Double => (T)(object)double.Epsilon,
        TypeCode.Decimal => (T)(object)0.0000000000000000000000000001m,
        _ => (T)Convert.ChangeType(1, typeof(T))
    };
}

public class BindableInt(int defaultValue = 0) : BindableNumber<int>(defaultValue)
{
    public BindableInt() : this(0) { }
}

public class BindableLong(long defaultValue = 0) : BindableNumber<long>(defaultValue)
{
    public BindableLong() : this(0) { }
}

public class BindableFloat(float defaultValue = 0) : BindableNumber<float>(defaultValue)
{
    public BindableFloat() : this(0) { }
}

public class BindableDouble(double defaultValue = 0) : BindableNumber<double>(defaultValue)
{
    public BindableDouble() : this(0) { }
}

/// <summary>
/// The engine's BindableBool also has a Toggle method, which this one lacks.
/// </summary>
public class BindableBool(bool defaultValue = false) : Bindable<bool>(defaultValue)
{
    public BindableBool() : this(false) { }
}
