// Stand-in for osuTK.Input.MouseButton.
namespace osuTK.Input;

public enum MouseButton
{
    Left,
    Middle,
    Right,
    Button1,
}
