// Stand-in for the engine's config managers: one bindable per setting, kept in an ini file ("Key = Value" lines) in a Storage.
using osu.Framework.Bindables;
using osu.Framework.Platform;

namespace osu.Framework.Configuration;

public abstract class ConfigManager<TLookup> : IDisposable
    where TLookup : struct, Enum
{
    protected readonly Dictionary<TLookup, object> ConfigStore = new();

    /// <summary>While true (during load), value changes do not save.</summary>
    protected bool IsLoading;

    protected virtual void InitialiseDefaults()
    {
    }

    protected Bindable<TValue> SetDefault<TValue>(TLookup lookup, TValue value)
    {
        if (ConfigStore.TryGetValue(lookup, out var existing))
        {
            var b = (Bindable<TValue>)existing;
            b.Default = value;
            b.Value = value;
            return b;
        }

        Bindable<TValue> bindable = value switch
        {
            int i => (Bindable<TValue>)(object)new BindableInt(i),
            long l => (Bindable<TValue>)(object)new BindableLong(l),
            float f => (Bindable<TValue>)(object)new BindableFloat(f),
            double d => (Bindable<TValue>)(object)new BindableDouble(d),
            bool v => (Bindable<TValue>)(object)new BindableBool(v),
            _ => new Bindable<TValue>(value),
        };
        // Each change saves at once, on the thread that made the change, whereas the engine's
        // ConfigManager queues a short-delayed save in the background.
        bindable.ValueChanged += _ =>
        {
            if (!IsLoading) Save();
        };
        ConfigStore[lookup] = bindable;
        return bindable;
    }

    public TValue Get<TValue>(TLookup lookup) => getOriginal<TValue>(lookup).Value;

    public Bindable<TValue> GetBindable<TValue>(TLookup lookup) => getOriginal<TValue>(lookup).GetBoundCopy();

    public void BindWith<TValue>(TLookup lookup, Bindable<TValue> bindable) => bindable.BindTo(getOriginal<TValue>(lookup));

    public void SetValue<TValue>(TLookup lookup, TValue value) => getOriginal<TValue>(lookup).Value = value;

    public void Load()
    {
        IsLoading = true;
        try
        {
            PerformLoad();
        }
        finally
        {
            IsLoading = false;
        }
    }

    public bool Save() => PerformSave();

    protected abstract void PerformLoad();
    protected abstract bool PerformSave();

    private Bindable<TValue> getOriginal<TValue>(TLookup lookup) =>
        ConfigStore.TryGetValue(lookup, out var b)
            ? (Bindable<TValue>)b
            : throw new InvalidOperationException($"Setting {lookup} has no default.");

    public virtual void Dispose() => Save();
}

public abstract class IniConfigManager<TLookup> : ConfigManager<TLookup>
    where TLookup : struct, Enum
{
    protected readonly Storage? Storage;

    /// <summary>The ini file name in the storage: the config class's name.</summary>
    protected virtual string Filename => GetType().Name + ".ini";

    protected IniConfigManager(Storage? storage)
    {
        Storage = storage;
        InitialiseDefaults();
        Load();
    }

    protected override void PerformLoad()
    {
        using var stream = Storage?.GetStream(Filename);
        if (stream == null) return;

        using var reader = new StreamReader(stream);
        while (reader.ReadLine() is { } line)
        {
            int eq = line.IndexOf('=');
            if (eq < 0 || !Enum.TryParse(line[..eq].Trim(), out TLookup lookup) || !ConfigStore.TryGetValue(lookup, out var b)) continue;

            try
            {
                ((IParseable)b).Parse(line[(eq + 1)..].Trim());
            }
            catch (Exception e) when (e is FormatException or ArgumentException or OverflowException or InvalidCastException)
            {
                // A malformed value keeps its default.
            }
        }
    }

    protected override bool PerformSave()
    {
        if (Storage == null) return false;

        lock (ConfigStore)
        {
            using var stream = Storage.GetStream(Filename, FileAccess.Write, FileMode.Create);
            using var writer = new StreamWriter(stream);
            foreach (var (lookup, b) in ConfigStore)
                writer.WriteLine($"{lookup} = {b}");
        }

        return true;
    }
}
