// Stand-in for osu!framework's input handlers: settings holders, no devices are read.
using Newtonsoft.Json;
using osu.Framework.Bindables;

namespace osu.Framework.Input.Handlers
{
    /// <summary>The properties marked <see cref="JsonPropertyAttribute"/> are the settings the host keeps in input.json.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class InputHandler
    {
        public virtual string Description => GetType().Name.Replace("Handler", string.Empty);

        [JsonProperty]
        public BindableBool Enabled { get; } = new BindableBool(true);
        public virtual bool IsActive => true;
    }
}

namespace osu.Framework.Input.Handlers.Keyboard
{
    public class KeyboardHandler : InputHandler
    {
    }
}

namespace osu.Framework.Input.Handlers.Mouse
{
    public class MouseHandler : InputHandler
    {
    }
}

namespace osu.Framework.Input.Handlers.Touch
{
    public class TouchHandler : InputHandler
    {
    }
}

namespace osu.Framework.Input.Handlers.Midi
{
    public class MidiHandler : InputHandler
    {
    }
}

namespace osu.Framework.Input.Handlers.Joystick
{
    public class JoystickHandler : InputHandler
    {
        [JsonProperty]
        public BindableFloat DeadzoneThreshold { get; } = new BindableFloat(0.1f) { MinValue = 0, MaxValue = 0.95f, Precision = 0.005f };
    }
}

namespace osu.Framework.Input.Handlers.Tablet
{
    public class TabletInfo
    {
        public string Name { get; }
        public TabletInfo(string name) => Name = name;
    }

    public interface ITabletHandler
    {
        BindableBool Enabled { get; }
        IBindable<TabletInfo> Tablet { get; }
    }

    /// <summary>The tablet driver: no device is read, so no tablet is ever connected.</summary>
    public class TabletHandler : InputHandler, ITabletHandler
    {
        public IBindable<TabletInfo> Tablet { get; } = new Bindable<TabletInfo>(null!);
    }
}
