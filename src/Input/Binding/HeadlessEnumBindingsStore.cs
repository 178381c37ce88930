using osu.Framework.Input.Bindings;

namespace MahoLator.Game.Input.Binding;

/// <summary>
/// Bindings that are not a drawable: edited on the settings screen and saved to the same
/// keybinds/&lt;T&gt;.txt file the live <see cref="MLKeyBindings{T}"/> loads.
/// </summary>
public class HeadlessEnumBindingsStore<T>(IKeyBinding[] defaults) : ICustomizableBindings<T> where T : struct, Enum
{
    private List<IKeyBinding> bindings = defaults.ToList();

    public string FileName => typeof(T).Name;

    public IEnumerable<IKeyBinding> AllBindings => bindings;

    public T[] AvailableActions => Enum.GetValues<T>();

    public IEnumerable<IKeyBinding> GetForAction(T action) => bindings.Where(x => x.Action.Equals(action));

    public IKeyBinding Add(KeyCombination combination, T action)
    {
        var kb = new KeyBinding(combination, action);
        bindings.Add(kb);
        return kb;
    }

    public void Remove(IKeyBinding binding) => bindings.Remove(binding);

    public void Reset() => bindings = new List<IKeyBinding>();

    public void ResetToDefault() => bindings = defaults.ToList();
}
