/*
 * Base for enum-based key binding containers whose bindings can be edited at runtime, saved to and
 * loaded from a file through the injected game host, cleared, or reset to defaults. ReloadMappings
 * empties the list and then fills it from the file. Add creates the list when it is null, and Add
 * and Remove cast KeyBindings to a List before changing it.
 */
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Input;
using osu.Framework.Input.Bindings;
using osu.Framework.Platform;

namespace MahoLator.Game.Input;

[Cached]
public abstract class MLKeyBindings<T> : KeyBindingContainer<T>, ICustomizableBindings<T> where T : struct, System.Enum
{
    protected MLKeyBindings(SimultaneousBindingMode simultaneousMode, KeyCombinationMatchingMode matchingMode)
        : base(simultaneousMode, matchingMode)
    {
    }

    [Resolved]
    private GameHost host { get; set; } = null!;

    /// <summary>
    /// Defaults to the enum type's name, for example RunnerAction for RunnerKeyBindings.
    /// </summary>
    public virtual string FileName => typeof(T).Name;

    public void LoadFromFile() => this.LoadFromFile(host);

    public void SaveToFile() => this.SaveToFile(host);

    IEnumerable<IKeyBinding> ICustomizableBindings<T>.AllBindings => KeyBindings;

    public void Reset()
    {
        // Reset leaves an empty list rather than defaults, so Add and Remove still have a List to
        // cast.
        KeyBindings = new List<IKeyBinding>();
    }

    public T[] AvailableActions => System.Enum.GetValues<T>();

    public IEnumerable<IKeyBinding> GetForAction(T action) => KeyBindings.Where(x => x.Action.Equals(action));

    public void Remove(IKeyBinding kb) => ((List<IKeyBinding>)KeyBindings).Remove(kb);

    public IKeyBinding Add(KeyCombination comb, T action)
    {
        KeyBindings ??= new List<IKeyBinding>();

        var kb = new KeyBinding(comb, action);
        ((List<IKeyBinding>)KeyBindings).Add(kb);
        return kb;
    }

    protected override void ReloadMappings()
    {
        KeyBindings = new List<IKeyBinding>();
        LoadFromFile();
    }

    public void ResetToDefault()
    {
        KeyBindings = DefaultKeyBindings.ToList();
    }
}
