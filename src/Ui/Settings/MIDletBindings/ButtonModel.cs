using MahoLator.Game.Input;

namespace MahoLator.Game.Ui.Settings.MIDletBindings;

/// <summary>
/// One choice in a keypad cell: a key of the layout, or the empty cell. Compared by reference, so
/// each key has one model on the physical layout screen.
/// </summary>
public class ButtonModel
{
    public static readonly ButtonModel Null = new(0, null);

    public readonly int KeyCode;
    private readonly KeyDescription? description;

    public ButtonModel(int keyCode, KeyDescription? description)
    {
        KeyCode = keyCode;
        this.description = description;
    }

    /// <summary>
    /// The label shown in the cell dropdowns, e.g. "-5: Fire" or "No button".
    /// </summary>
    public override string ToString() => description is null ? "No button" : $"{KeyCode}: {description.FullName}";
}
