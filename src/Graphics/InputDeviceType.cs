/*
 * Input device kinds, with Unknown as the default zero value.
 */
namespace MahoLator.Game.Graphics;

public enum InputDeviceType
{
    Unknown,
    Keyboard,
    Numpad,
    Mouse,
    Gamepad,
    Midi,
    TabletPen,
    TabletAux
}
