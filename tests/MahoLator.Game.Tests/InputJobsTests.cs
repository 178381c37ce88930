/*
 * Works the input settings through the app harness as a user would: rebinding LCDUI actions,
 * switching input devices on and off, and creating, editing, cloning and deleting keyboard
 * layouts. The helpers open the layouts list and add a one-key layout named Pad. stored reads a
 * saved layout back through a fresh layouts manager, so assertions check what reached storage
 * rather than what the screen holds. Some tests also read the written keybind and config files
 * directly.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Handlers.Joystick;
using osu.Framework.Input.Handlers.Keyboard;
using osu.Framework.Input.Handlers.Midi;
using osu.Framework.Input.Handlers.Mouse;
using osu.Framework.Platform;
using osu.Framework.Testing;
using osuTK;
using Xunit;

namespace MahoLator.Game.Tests;

public class InputJobsTests
{
    /// <summary>The layouts list, reached from Input settings; the built-in layout is its first row.</summary>
    private static AppHarness onLayouts()
    {
        var app = new AppHarness();
        app.Run("click Input settings", "wait 300", "click Open list", "wait 300");
        return app;
    }

    /// <summary>A new empty layout "Pad" holding key 53, left open on its setup screen.</summary>
    private static void addPad(AppHarness app) => app.Run("click Create empty", "wait 300", "type Pad", "click Create", "wait 300",
        "click Add", "wait 300", "type 53", "key Enter", "wait 300");

    /// <summary>
    /// Builds a new manager with only the host injected and loads it from storage, so the result
    /// reflects saved files alone. Single throws if no stored layout, or more than one, carries the
    /// name.
    /// </summary>
    private static MIDletKeyboardLayout stored(AppHarness app, string name)
    {
        var layouts = new MIDletLayoutsManager();
        var deps = new DependencyContainer();
        deps.CacheAs<GameHost>(app.Host);
        deps.Inject(layouts);
        layouts.Load();
        // GetLayout returns a pair. Item1 is the layout; the status in Item2 is not checked here.
        return layouts.GetLayout(layouts.GetAll().Single(x => x.Name == name).Id).Item1;
    }

    [Fact]
    public void ActionIsReboundAndSavedOnLeaving()
    {
        using var app = new AppHarness();
        // The front-most Add belongs to the last LCDUI action, CommandRight.
        app.Run("click Input settings", "wait 300");
        // Each key pill sits inside its chip, right of the device icon.
        foreach (var chip in app.Host.Root.ChildrenOfType<DrawableKeyCombination>())
        {
            var pill = chip.ChildrenOfType<FillFlowContainer>().Single().Parent!;
            // The pill's top-left and bottom-right corners, mapped into chip space, must both fall
            // between 28 and the chip's width. This keeps the pill clear of the device icon and
            // inside the chip.
            Assert.InRange(pill.ToSpaceOfOtherDrawable(Vector2.Zero, chip).X, 28, chip.DrawWidth);
            Assert.InRange(pill.ToSpaceOfOtherDrawable(pill.DrawSize, chip).X, 28, chip.DrawWidth);
        }

        Assert.Contains("BelleOverlay: CommandRight", app.Run("click Add", "wait 300"));
        // Clicking the capture button is itself a left-button press, so it is reported as not
        // bindable instead of being captured.
        Assert.Contains("Left mouse button is not bindable.", app.Run("click Press key combination", "wait 100"));
        // F4 is captured as the new bind and the existing F3 bind is removed. Leaving the screen
        // is what writes the file read next.
        app.Run("key F4", "wait 300", "click F3", "wait 300", "click Remove this bind", "wait 300", "click Return back", "wait 300");

        var lines = File.ReadAllLines(app.Host.Storage.GetFullPath("keybinds/LCDUIAction.txt"));
        // Each line pairs an action number with a key code. F4 appears as 17, as it also does in
        // HostKeyIsBoundToALayoutKey. After the removal, no line for action 6 is left.
        Assert.Contains("7 17", lines);
        Assert.DoesNotContain(lines, l => l.StartsWith("6 "));
    }

    [Fact]
    public void DevicesAreSwitchedAtOnceAndGamepadKindSaved()
    {
        using var app = new AppHarness();
        string dump = app.Run("click Input settings", "wait 300");
        Assert.Contains("BelleLabelledText: No tablet connected", dump);

        // The front-most device checkbox is the MIDI keyboard's.
        app.Run("click Enable inputs from this device", "click Xbox gamepad", "click Return back", "wait 300");
        // Unchecking switches the host's MIDI handler off directly. The chosen gamepad kind is
        // persisted to MLConfig.ini.
        Assert.False(app.Host.AvailableInputHandlers.OfType<MidiHandler>().Single().Enabled.Value);
        Assert.Contains("GamepadKind = Xbox", File.ReadAllText(app.Host.Storage.GetFullPath("MLConfig.ini")));
    }

    [Fact]
    public void SwitchedOffDevicesDeliverNothingAndSettingsSurviveARestart()
    {
        using var app = new AppHarness();
        // Finds the single handler of a given type on a given host, so the same lookup serves the
        // running host and the restarted one.
        T handler<T>(GameHost host) => host.AvailableInputHandlers.OfType<T>().Single();
        // What the devices' checkboxes and the deadzone gauge do.
        handler<MouseHandler>(app.Host).Enabled.Value = false;
        // With the mouse handler off, the click on Input settings is not delivered and the menu
        // stays on screen.
        Assert.Contains("screen: MenuScreen", app.Run("click Input settings", "wait 300"));
        handler<MouseHandler>(app.Host).Enabled.Value = true;
        app.Run("click Input settings", "wait 300", "click Open list", "wait 300", "click Create empty", "wait 300");
        handler<KeyboardHandler>(app.Host).Enabled.Value = false;
        handler<JoystickHandler>(app.Host).DeadzoneThreshold.Value = 0.3f;
        // With the keyboard off, neither the typing nor Escape arrives: the create dialog stays
        // open and holds no "Pad".
        string off = app.Run("type Pad", "key Escape", "wait 300");
        Assert.Contains("Create", off);
        Assert.DoesNotContain("Pad", off);

        // A second host on the same storage directory reads the handler settings the first one
        // saved, acting as a restart.
        using var restarted = new HeadlessGameHost("app", app.Host.Storage.GetFullPath(string.Empty));
        Assert.False(handler<KeyboardHandler>(restarted).Enabled.Value);
        Assert.True(handler<MouseHandler>(restarted).Enabled.Value);
        Assert.Equal(handler<JoystickHandler>(app.Host).DeadzoneThreshold.Value, handler<JoystickHandler>(restarted).DeadzoneThreshold.Value);

        handler<KeyboardHandler>(app.Host).Enabled.Value = true;
        // Re-enabling the keyboard on the first host lets the same typing reach the dialog, which
        // is still open.
        Assert.Contains("Pad", app.Run("type Pad"));
    }

    [Fact]
    public void LayoutIsCreatedEditedClonedAndDeleted()
    {
        using var app = onLayouts();
        addPad(app);
        // Both non-numeric input and the already-present code 53 are refused with a message.
        Assert.Contains("Number must be entered.", app.Run("click Add", "wait 300", "type x", "key Enter", "wait 300"));
        Assert.Contains("This keycode is already in the layout.", app.Run("click Add", "wait 300", "type 53", "key Enter", "wait 300"));
        // Two backspaces strip "53" from the default name "Key 53", and typing 99 gives "Key 99".
        // The key code stays 53, which is why the name is read from Keys[53].
        app.Run("click Key 53", "key BackSpace", "key BackSpace", "type 99", "click Return back", "wait 300");
        Assert.Equal("Key 99", stored(app, "Pad").Keys[53].FullName);

        // Cloning names the new layout after the source with " (copy)" appended.
        Assert.Contains("SpriteText: Pad (copy)", app.Run("click Clone", "wait 300"));
        // The front-most trash button is the last row's: the copy.
        Assert.Contains("Delete the layout?", app.Run($"click {FontAwesome.Solid.TrashAlt.Icon}", "wait 300"));
        Assert.DoesNotContain("Pad (copy)", app.Run("click Ok", "wait 300"));
        // Once the copy is deleted, the directory holds a single file. Pad was read back from
        // storage above, so that file is Pad's.
        Assert.Single(Directory.GetFiles(app.Host.Storage.GetFullPath("layouts")));
    }

    [Fact]
    public void HostKeyIsBoundToALayoutKey()
    {
        using var app = onLayouts();
        string builtin = app.Run("click Edit", "wait 300", "click Change bindings", "wait 300");
        // The built-in layout opens its bindings read-only and points the user to duplicating it
        // instead.
        Assert.Contains("This layout is read-only.", builtin);
        Assert.Contains("Create a duplicate via input settings to edit it.", builtin);

        app.Run("click Return back", "wait 300", "click Return back", "wait 300");
        addPad(app);
        app.Run("click Change bindings", "wait 300", "click Add", "wait 300", "key F4", "wait 300", "click Return back", "wait 300");
        // Add followed by F4 binds the host key to Pad's only key code, 53, and the stored
        // combination prints as 17.
        Assert.Equal("17", stored(app, "Pad").GetForAction(53).Single().KeyCombination.ToString());
    }

    [Fact]
    public void KeypadGroupIsDesignedAndSaved()
    {
        using var app = onLayouts();
        Assert.Contains("This layout is read-only.", app.Run("click Edit", "wait 300", "click Change physical layout", "wait 300"));
        // Leaving the read-only designer keeps the built-in keypad.
        app.Run("click Return back", "wait 300");
        // Two groups are expected, the built-in keypad left intact after leaving its read-only
        // designer.
        Assert.Equal(2, RunnerJobsTests.find<MahoLator.Game.Ui.Settings.MIDletBindings.LayoutSetupScreen>(app).Layout.PhysicalLayout?.Length);

        app.Run("click Return back", "wait 300");
        addPad(app);
        // Sizes of 0 add nothing; the height field is the front-most "0", then the width one.
        Assert.DoesNotContain("No button", app.Run("click Change physical layout", "wait 300", "click Add group", "wait 300"));
        // The height becomes 1 and the width 2, giving a one-row, two-column group. The front-most
        // empty cell, the second one, is then set to key 53 through the picker.
        app.Run("click 0", "key BackSpace", "type 1", "key Enter", "click 0", "key BackSpace", "type 2", "key Enter", "click Add group", "wait 300",
            "click No button", "wait 300", "click 53: Key 53", "wait 300", "click Return back", "wait 300");

        var group = Assert.Single(stored(app, "Pad").PhysicalLayout!);
        // One row of two cells: an empty cell, then key 53.
        Assert.Equal(new int?[,] { { null, 53 } }, group);

        // A deleted key leaves the grid too, so the designer opens again.
        Assert.Contains("No button", app.Run($"click {FontAwesome.Solid.TrashAlt.Icon}", "click Change physical layout", "wait 300"));
        app.Run("click Return back", "wait 300");
        // Deleting key 53 empties its cell, while the group keeps its 1×2 size.
        Assert.Equal(new int?[,] { { null, null } }, Assert.Single(stored(app, "Pad").PhysicalLayout!));
    }
}
