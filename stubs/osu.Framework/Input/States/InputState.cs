// Stand-in for osu!framework's input state: mouse position and buttons, held keys.
using osu.Framework.Input.Bindings;
using osuTK;
using osuTK.Input;

namespace osu.Framework.Input.States;

public class InputState
{
    public readonly MouseState Mouse = new MouseState();
    public readonly KeyboardState Keyboard = new KeyboardState();

    /// <summary>Every held input as an InputKey (keys with their generic modifiers, mouse buttons).</summary>
    public readonly HashSet<InputKey> Keys = new HashSet<InputKey>();
}

public class MouseState
{
    public Vector2 Position { get; set; }
    public readonly HashSet<MouseButton> Buttons = new HashSet<MouseButton>();
}

public class KeyboardState
{
    public readonly HashSet<Key> Keys = new HashSet<Key>();

    public bool ControlPressed => Keys.Contains(Key.ControlLeft) || Keys.Contains(Key.ControlRight);
    public bool ShiftPressed => Keys.Contains(Key.ShiftLeft) || Keys.Contains(Key.ShiftRight);
    public bool AltPressed => Keys.Contains(Key.AltLeft) || Keys.Contains(Key.AltRight);
    public bool SuperPressed => Keys.Contains(Key.WinLeft) || Keys.Contains(Key.WinRight);
}
