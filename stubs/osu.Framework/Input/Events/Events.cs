// Stand-in for osu!framework's input events.
using osu.Framework.Graphics;
using osu.Framework.Input.States;
using osuTK;
using osuTK.Input;

namespace osu.Framework.Input.Events;

/// <summary>
/// Event types that only carry the input state and the values passed to their constructors; nothing
/// is worked out from earlier input.
/// </summary>
public abstract class UIEvent
{
    public InputState CurrentState { get; }
    public Drawable? Target { get; internal set; }

    protected UIEvent(InputState state) => CurrentState = state;

    public Vector2 ScreenSpaceMousePosition => CurrentState.Mouse.Position;
    public Vector2 MousePosition => Target?.ToLocalSpace(ScreenSpaceMousePosition) ?? ScreenSpaceMousePosition;
}

public abstract class MouseEvent(InputState state) : UIEvent(state);

public abstract class MouseButtonEvent(InputState state, MouseButton button, Vector2? screenSpaceMouseDownPosition = null) : MouseEvent(state)
{
    public MouseButton Button { get; } = button;
    public Vector2 ScreenSpaceMouseDownPosition { get; } = screenSpaceMouseDownPosition ?? state.Mouse.Position;
}

public class MouseDownEvent(InputState state, MouseButton button, Vector2? downPosition = null) : MouseButtonEvent(state, button, downPosition);
public class MouseUpEvent(InputState state, MouseButton button, Vector2? downPosition = null) : MouseButtonEvent(state, button, downPosition);
public class ClickEvent(InputState state, MouseButton button, Vector2? downPosition = null) : MouseButtonEvent(state, button, downPosition);
public class DragStartEvent(InputState state, MouseButton button, Vector2? downPosition = null) : MouseButtonEvent(state, button, downPosition);
public class DragEndEvent(InputState state, MouseButton button, Vector2? downPosition = null) : MouseButtonEvent(state, button, downPosition);

public class DragEvent(InputState state, MouseButton button, Vector2 delta, Vector2? downPosition = null) : MouseButtonEvent(state, button, downPosition)
{
    public Vector2 Delta { get; } = delta;
}

/// <summary>
/// Delta is whatever the caller passes, zero by default. The framework's MouseMoveEvent derives it
/// from the last mouse position.
/// </summary>
public class MouseMoveEvent(InputState state, Vector2 delta = default) : MouseEvent(state)
{
    public Vector2 Delta { get; } = delta;
}

public class HoverEvent(InputState state) : MouseEvent(state);
public class HoverLostEvent(InputState state) : MouseEvent(state);

public class ScrollEvent(InputState state, Vector2 scrollDelta) : MouseEvent(state)
{
    public Vector2 ScrollDelta { get; } = scrollDelta;
}

public abstract class KeyboardEvent(InputState state, Key key) : UIEvent(state)
{
    public Key Key { get; } = key;
}

public class KeyDownEvent(InputState state, Key key, bool repeat = false) : KeyboardEvent(state, key)
{
    public bool Repeat { get; } = repeat;
}

public class KeyUpEvent(InputState state, Key key) : KeyboardEvent(state, key);

public class FocusEvent(InputState state) : UIEvent(state);
public class FocusLostEvent(InputState state) : UIEvent(state);

public class JoystickPressEvent(InputState state, JoystickButton button) : UIEvent(state)
{
    public JoystickButton Button { get; } = button;
}

public class JoystickReleaseEvent(InputState state, JoystickButton button) : UIEvent(state)
{
    public JoystickButton Button { get; } = button;
}

/// <summary>
/// Carries no axis or value, unlike the framework's event, which names the joystick axis that
/// moved.
/// </summary>
public class JoystickAxisMoveEvent(InputState state) : UIEvent(state);

public class MidiDownEvent(InputState state, MidiKey key) : UIEvent(state)
{
    public MidiKey Key { get; } = key;
}

public class TabletPenButtonPressEvent(InputState state, TabletPenButton button) : UIEvent(state)
{
    public TabletPenButton Button { get; } = button;
}

public class TabletAuxiliaryButtonPressEvent(InputState state, TabletAuxiliaryButton button) : UIEvent(state)
{
    public TabletAuxiliaryButton Button { get; } = button;
}

public abstract class KeyBindingEvent<T>(InputState state, T action) : UIEvent(state)
    where T : struct
{
    public T Action { get; } = action;
}

public class KeyBindingPressEvent<T>(InputState state, T action, bool repeat = false) : KeyBindingEvent<T>(state, action)
    where T : struct
{
    public bool Repeat { get; } = repeat;
}

public class KeyBindingReleaseEvent<T>(InputState state, T action) : KeyBindingEvent<T>(state, action)
    where T : struct;
