using osu.Framework.Bindables;

namespace MahoLator.Game.Ui.Settings.MIDletBindings;

/// <summary>
/// A block of keypad cells, indexed [row, column] as the layout stores it; every cell starts empty.
/// </summary>
public class ButtonsGroup
{
    public readonly Bindable<ButtonModel>[,] Buttons;

    public int Width => Buttons.GetLength(1);
    public int Height => Buttons.GetLength(0);

    public ButtonsGroup(int width, int height)
    {
        Buttons = new Bindable<ButtonModel>[height, width];

        for (int row = 0; row < height; row++)
        {
            for (int col = 0; col < width; col++)
                Buttons[row, col] = new Bindable<ButtonModel>(ButtonModel.Null);
        }
    }
}
