// Stand-in for osu!framework's input state: mouse position and buttons, held keys.
using osu.Framework.Input.Bindings;
using osuTK;

namespace osu.Framework.Input.States;

public class InputState
{
    public readonly MouseState Mouse = new MouseState();

    /// <summary>Every held input as an InputKey (keys with their generic modifiers, mouse buttons).</summary>
    public readonly HashSet<InputKey> Keys = new HashSet<InputKey>();
}

public class MouseState
{
    public Vector2 Position { get; set; }
}
