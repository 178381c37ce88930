using Newtonsoft.Json;
using osu.Framework.Input.Bindings;
using osu.Framework.Localisation;

namespace MahoLator.Game.Input;

/// <summary>
/// The keys a MIDlet gets, the host inputs bound to them and how they are drawn on the keypad.
/// Saved as JSON by <see cref="MIDletLayoutsManager"/>.
/// </summary>
public class MIDletKeyboardLayout(Guid id, string name) : ICustomizableBindings<MIDletActionV2>
{
    public Guid Id { get; } = id;

    public string LayoutName { get; set; } = name;

    /// <summary>
    /// The built-in layout is read-only.
    /// </summary>
    [JsonIgnore]
    public bool Locked => Id == BuiltinLayouts.NokiaLayoutGuid;

    public Dictionary<int, KeyDescription> Keys { get; set; } = new();

    public List<MIDletBinding> Bindings { get; set; } = new();

    /// <summary>
    /// Blocks of [row, column] key codes; a null cell is left empty.
    /// </summary>
    public int?[][,]? PhysicalLayout { get; set; }

    public void AddKeyCode(int code)
    {
        if (Locked)
            throw new InvalidOperationException("This layout is read-only.");

        Keys.Add(code, new KeyDescription(GetDefaultName(code), null!));
    }

    public static string GetDefaultName(int keyCode) => $"Key {keyCode}";

    [JsonIgnore]
    public string FileName => Id.ToString();

    [JsonIgnore]
    public IEnumerable<IKeyBinding> AllBindings => Bindings;

    [JsonIgnore]
    public MIDletActionV2[] AvailableActions => Keys.Keys.Order().Select(x => (MIDletActionV2)x).ToArray();

    public IEnumerable<IKeyBinding> GetForAction(MIDletActionV2 action) => Bindings.Where(x => x.MIDletAction == action);

    public IKeyBinding Add(KeyCombination combination, MIDletActionV2 action)
    {
        var binding = new MIDletBinding(combination, action);
        Bindings.Add(binding);
        return binding;
    }

    public void Remove(IKeyBinding binding) => Bindings.Remove((MIDletBinding)binding);

    public void Reset() => Bindings = new List<MIDletBinding>();

    /// <summary>
    /// The built-in defaults, for the keys this layout has.
    /// </summary>
    public void ResetToDefault() => Bindings = BuiltinLayouts.NokiaDefaultBinds.Where(x => Keys.ContainsKey(x.MIDletAction)).ToList();

    public LocalisableString GetName(MIDletActionV2 action) => Keys[action].FullName;
}
