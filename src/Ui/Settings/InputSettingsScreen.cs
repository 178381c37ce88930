/*
 * Builds a two-panel input settings screen. The left panel holds an info block, one section per
 * input handler the host reports, the global bindings and a button to the MIDlet keyboard layouts
 * list; the right panel holds the runner and LCDUI bindings. The two local binding stores and the
 * global bindings are loaded from storage before any section is built. The same store instances
 * are handed to their sections and then saved, together with the config, when the screen exits.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Input;
using MahoLator.Game.Input.Binding;
using MahoLator.Game.Ui.Settings.MIDletBindings;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Configuration;
using osu.Framework.Extensions.ObjectExtensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Handlers;
using osu.Framework.Input.Handlers.Joystick;
using osu.Framework.Input.Handlers.Keyboard;
using osu.Framework.Input.Handlers.Midi;
using osu.Framework.Input.Handlers.Mouse;
using osu.Framework.Input.Handlers.Tablet;
using osu.Framework.Input.Handlers.Touch;
using osu.Framework.Localisation;
using osu.Framework.Screens;

namespace MahoLator.Game.Ui.Settings;

public partial class InputSettingsScreen : ScreenWithHeader
{
    [Resolved]
    private MLConfig config { get; set; } = null!;

    /// <summary>
    /// Created with the default runner bindings; loading from host storage happens later, in load,
    /// because Host is needed for it.
    /// </summary>
    private readonly HeadlessEnumBindingsStore<RunnerAction> runnerBinds
        = new(RunnerKeyBindings.Default);

    private readonly HeadlessEnumBindingsStore<LCDUIAction> lcduiBinds
        = new(LCDUIKeyBindings.Default);

    [BackgroundDependencyLoader]
    private void load()
    {
        // Loading comes before the sections below are built from these stores.
        runnerBinds.LoadFromFile(Host);
        lcduiBinds.LoadFromFile(Host);
        // Global bindings use their own load call, which takes no host, unlike the two local
        // stores.
        GlobalKeyBindings.LoadFromFile();

        var container = new TwoPanelsContainer();
        // The two-panel container becomes the only child of the screen's content.
        Content.Child = container;

        // Info
        container.Left.Add(new BelleSection
        {
            Text = "Info",
            Children =
            [
                new TextFlowContainer
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Text =
                        "Disabling input devices will actually immediately disable them, but some of them may be left in \"busy\" state until you restart the emulator (tablet, midi). Disable things only to resolve input issues. Do not disable the only device that you have! If you messed up, delete \"input.json\" file and \"keybinds\" folder from emulator data folder."
                },
                new BelleButtonTabbableWrapper("Open folder with keybinds", () => Host.Storage.GetStorageForDirectory("keybinds").PresentExternally())
                {
                    RelativeSizeAxes = Axes.X,
                    Height = 40,
                }
            ]
        });

        // One section is added for each handler the host exposes, in the order the host lists
        // them.
        foreach (var handler in Host.AvailableInputHandlers)
        {
            // The first matching case wins, so a handler that fits more than one type gets the
            // section of the earliest case. Tablet and joystick handlers get their own section
            // types; the others share BasicHandlerSection with a fixed label.
            switch (handler)
            {
                case ITabletHandler th:
                    container.Left.Add(new TabletSection(th));
                    continue;
                case MouseHandler:
                    container.Left.Add(new BasicHandlerSection(handler, "Mouse / Touchpad", null));
                    continue;
                case JoystickHandler jh:
                    container.Left.Add(new GamepadSection(jh));
                    continue;
                case MidiHandler:
                    container.Left.Add(new BasicHandlerSection(handler, "MIDI keyboard", null));
                    continue;
                case KeyboardHandler:
                    container.Left.Add(new BasicHandlerSection(handler, "Text keyboard", null));
                    continue;
                case TouchHandler:
                    container.Left.Add(new BasicHandlerSection(handler, "Touchscreen", null));
                    continue;
                default:
                    // A handler of any other type still gets a section, with null passed as its
                    // label.
                    container.Left.Add(new BasicHandlerSection(handler, null, null));
                    continue;
            }
        }

        container.Left.Add(new BindingsSection<GlobalAction>("Global actions", GlobalKeyBindings));

        container.Left.Add(new BelleSection
        {
            Text = "MIDlet keyboard layouts",
            Child = new BelleButton
            {
                RelativeSizeAxes = Axes.X,
                Height = 40,
                Text = "Open list",
                Action = () => this.Push(new LayoutsScreen()),
            },
        });

        // The right panel holds only the two stores loaded from host storage above.
        container.Right.Add(new BindingsSection<RunnerAction>("Runner actions", runnerBinds));
        container.Right.Add(new BindingsSection<LCDUIAction>("LCDUI actions", lcduiBinds));
    }

    public override bool OnExiting(ScreenExitEvent e)
    {
        // Saving runs on every exit path through this override and comes before the base call; it
        // covers the config, the global bindings and both local stores.
        config.Save();
        GlobalKeyBindings.SaveToFile();
        runnerBinds.SaveToFile(Host);
        lcduiBinds.SaveToFile(Host);
        return base.OnExiting(e);
    }

    protected override string Title => "Input settings";
}
