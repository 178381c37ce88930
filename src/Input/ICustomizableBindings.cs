using osu.Framework.Extensions;
using osu.Framework.Input.Bindings;
using osu.Framework.Localisation;

namespace MahoLator.Game.Input;

/// <summary>
/// A set of key bindings a user can edit and that can be saved.
/// </summary>
public interface ICustomizableBindings<T>
{
    /// <summary>
    /// Name of the file the bindings are kept in, without extension.
    /// </summary>
    string FileName { get; }

    IEnumerable<IKeyBinding> AllBindings { get; }

    T[] AvailableActions { get; }

    IEnumerable<IKeyBinding> GetForAction(T action);

    IKeyBinding Add(KeyCombination combination, T action);

    void Remove(IKeyBinding binding);

    /// <summary>
    /// Drops every binding.
    /// </summary>
    void Reset();

    void ResetToDefault();

    /// <summary>
    /// Enum actions are named by their description.
    /// </summary>
    LocalisableString GetName(T action) => action is Enum e ? e.GetLocalisableDescription() : action?.ToString() ?? string.Empty;
}
