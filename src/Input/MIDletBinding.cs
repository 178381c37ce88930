using Newtonsoft.Json;
using osu.Framework.Input.Bindings;

namespace MahoLator.Game.Input;

/// <summary>
/// A key combination that presses one MIDlet key. Saved with its layout as the combination text
/// and the key code.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class MIDletBinding : IKeyBinding
{
    public MIDletBinding(KeyCombination keyCombination, MIDletActionV2 action)
    {
        KeyCombination = keyCombination;
        MIDletAction = action;
    }

    [JsonConstructor]
    private MIDletBinding(string keys, int code)
        : this(new KeyCombination(keys), code)
    {
    }

    public KeyCombination KeyCombination { get; set; }

    public MIDletActionV2 MIDletAction { get; set; }

    public object Action
    {
        get => MIDletAction;
        set => MIDletAction = (MIDletActionV2)value;
    }

    [JsonProperty("keys")]
    private string keys => KeyCombination.ToString();

    [JsonProperty("code")]
    private int code => MIDletAction.KeyCode;
}
