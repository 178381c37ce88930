// Stand-in for the engine's bindable interfaces and value-change event.
namespace osu.Framework.Bindables;

public interface IBindable<T>
{
    T Value { get; }
    T Default { get; }
    bool Disabled { get; }

    event Action<ValueChangedEvent<T>> ValueChanged;
    event Action<bool> DisabledChanged;

    void BindValueChanged(Action<ValueChangedEvent<T>> onChange, bool runOnceImmediately = false);
    void BindDisabledChanged(Action<bool> onChange, bool runOnceImmediately = false);
    void BindTo(IBindable<T> them);
    IBindable<T> GetBoundCopy();
    void UnbindAll();
}

/// <summary>Something whose value can be set from text or a boxed value (config files).</summary>
public interface IParseable
{
    void Parse(object? input);
}

public class ValueChangedEvent<T>(T oldValue, T newValue)
{
    public readonly T OldValue = oldValue;
    public readonly T NewValue = newValue;
}
