using osu.Framework.Bindables;

namespace MahoLator.Game.Ui.Settings.MIDletBindings;

/// <summary>
/// A block of keypad cells, indexed [row, column] as the layout stores it; every cell starts empty.
/// </summary>
public class ButtonsGroup
{
    public readonly int Width;
    public readonly int Height;
    public readonly Bindable<ButtonModel>[,] Buttons;

    public ButtonsGroup(int width, int height)
    {
        Width = width;
        Height = height;
        Buttons = new Bindable<ButtonModel>[height, width];

        for (int row = 0; row < height; row++)
        {
            for (int col = 0; col < width; col++)
                Buttons[row, col] = new Bindable<ButtonModel>(ButtonModel.Null);
        }
    }
}
