// Stand-in for the engine's Bindable<T>: a value with change events, kept in sync with the bindables bound to it.
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;

namespace osu.Framework.Bindables;

[JsonConverter(typeof(BindableJsonConverter))]
public class Bindable<T> : IBindable<T>, IParseable
{
    public event Action<ValueChangedEvent<T>>? ValueChanged;
    public event Action<bool>? DisabledChanged;

    private T value;
    private T defaultValue;
    private bool disabled;

    /// <summary>The bindables bound to this one, both ways.</summary>
    protected readonly List<Bindable<T>> Bindings = new();

    public Bindable()
        : this(default!)
    {
    }

    public Bindable(T defaultValue)
    {
        value = this.defaultValue = defaultValue;
    }

    public virtual T Value
    {
        get => value;
        set
        {
            if (Disabled) throw new InvalidOperationException($"Can not set value to \"{value}\" as bindable is disabled.");
            SetValue(value, null);
        }
    }

    public virtual T Default
    {
        get => defaultValue;
        // In this stub, setting Default changes only this bindable and raises no event. In
        // osu!framework, a new default also passes to every bindable bound to it.
        set => defaultValue = value;
    }

    public void SetDefault() => Value = Default;

    public virtual bool Disabled
    {
        get => disabled;
        set => SetDisabled(value, null);
    }

    public IBindable<T> BindTarget
    {
        set => BindTo(value);
    }

    /// <summary>Sets the value without the disabled check, then passes it to every binding except <paramref name="source"/>.</summary>
    internal void SetValue(T newValue, Bindable<T>? source)
    {
        newValue = CoerceValue(newValue);
        if (EqualityComparer<T>.Default.Equals(value, newValue)) return;

        var old = value;
        value = newValue;
        foreach (var b in snapshot())
            if (b != source) b.SetValue(newValue, this);
        ValueChanged?.Invoke(new ValueChangedEvent<T>(old, newValue));
    }

    internal void SetDisabled(bool newDisabled, Bindable<T>? source)
    {
        if (disabled == newDisabled) return;

        disabled = newDisabled;
        foreach (var b in snapshot())
            if (b != source) b.SetDisabled(newDisabled, this);
        DisabledChanged?.Invoke(newDisabled);
    }

    /// <summary>Limits a value before it is stored (numbers clamp and round here).</summary>
    protected virtual T CoerceValue(T v) => v;

    public void BindValueChanged(Action<ValueChangedEvent<T>> onChange, bool runOnceImmediately = false)
    {
        ValueChanged += onChange;
        if (runOnceImmediately) onChange(new ValueChangedEvent<T>(value, value));
    }

    public void BindDisabledChanged(Action<bool> onChange, bool runOnceImmediately = false)
    {
        DisabledChanged += onChange;
        if (runOnceImmediately) onChange(disabled);
    }

    public virtual void BindTo(IBindable<T> them)
    {
        if (them is not Bindable<T> other) throw new InvalidOperationException($"Can not bind to {them.GetType()}.");
        if (other == this || Bindings.Contains(other)) throw new InvalidOperationException("This bindable is already bound to the target.");

        CopyFrom(other);
        // In this stub, bindings are held as strong references in plain lists, so a bound bindable
        // stays reachable until it is unbound. osu!framework keeps its bindings in a weak list.
        lock (Bindings) Bindings.Add(other);
        lock (other.Bindings) other.Bindings.Add(this);
    }

    /// <summary>Takes over the target's state when binding to it.</summary>
    protected virtual void CopyFrom(Bindable<T> other)
    {
        Default = other.Default;
        SetValue(other.Value, other);
        SetDisabled(other.Disabled, other);
    }

    public Bindable<T> GetBoundCopy()
    {
        var copy = CreateInstance();
        copy.BindTo(this);
        return copy;
    }

    IBindable<T> IBindable<T>.GetBoundCopy() => GetBoundCopy();

    protected virtual Bindable<T> CreateInstance() =>
        GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? (Bindable<T>)Activator.CreateInstance(GetType(), true)!
            : new Bindable<T>();

    /// <summary>Raises ValueChanged (and DisabledChanged) on this and every bindable bound to it, with the current state.</summary>
    public void TriggerChange()
    {
        foreach (var b in connected())
        {
            b.ValueChanged?.Invoke(new ValueChangedEvent<T>(b.value, b.value));
            b.DisabledChanged?.Invoke(b.disabled);
        }
    }

    public void UnbindEvents()
    {
        ValueChanged = null;
        DisabledChanged = null;
    }

    public void UnbindBindings()
    {
        foreach (var b in snapshot()) UnbindFrom(b);
    }

    public void UnbindFrom(IBindable<T> them)
    {
        if (them is not Bindable<T> other) return;
        lock (Bindings) Bindings.Remove(other);
        lock (other.Bindings) other.Bindings.Remove(this);
    }

    public virtual void UnbindAll()
    {
        UnbindEvents();
        UnbindBindings();
    }

    /// <summary>Sets the value from its text or boxed form, as read from a config file.</summary>
    public virtual void Parse(object? input)
    {
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        switch (input)
        {
            case null:
                Value = default!;
                break;

            case T t:
                Value = t;
                break;

            case string s when type.IsEnum:
                Value = (T)Enum.Parse(type, s);
                break;

            case string s when s.Length == 0 && type != typeof(string):
                Value = default!;
                break;

            default:
                Value = (T)Convert.ChangeType(input, type, CultureInfo.InvariantCulture);
                break;
        }
    }

    private Bindable<T>[] snapshot()
    {
        lock (Bindings) return Bindings.ToArray();
    }

    private IEnumerable<Bindable<T>> connected()
    {
        var seen = new HashSet<Bindable<T>>();
        var queue = new Queue<Bindable<T>>();
        queue.Enqueue(this);
        while (queue.Count > 0)
        {
            var b = queue.Dequeue();
            if (!seen.Add(b)) continue;
            yield return b;
            foreach (var n in b.snapshot()) queue.Enqueue(n);
        }
    }

    public override string ToString() => Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
}
