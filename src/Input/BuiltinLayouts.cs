/*
 * Defines the built-in Nokia / SonyEricsson keyboard layout, which pairs each phone action with a
 * display description, the default input bindings and a physical key grid. The layout is
 * identified by a fixed GUID. Its default bindings come from a static array that maps keyboard
 * keys, joystick buttons and MIDI notes onto the same phone actions.
 */
using osu.Framework.Input.Bindings;
using osu.Framework.Graphics.Sprites;
using System;
using System.Linq;

namespace MahoLator.Game.Input;

public static class BuiltinLayouts
{
    /// <summary>
    /// Each read builds a fresh layout object, so callers can modify the returned instance without
    /// affecting later reads.
    /// </summary>
    public static MIDletKeyboardLayout Nokia
    {
        get
        {
            // The GUID passed here is the one NokiaLayoutGuid returns, which lets a layout built
            // here be matched to that identity.
            var layout = new MIDletKeyboardLayout(NokiaLayoutGuid, "Nokia / SonyEricsson");

            layout.Keys.Add(MIDletActionV2.NokiaUp, new KeyDescription("DPAD Up", FontAwesome.Solid.ChevronUp));
            layout.Keys.Add(MIDletActionV2.NokiaDown, new KeyDescription("DPAD Down", FontAwesome.Solid.ChevronDown));
            layout.Keys.Add(MIDletActionV2.NokiaLeft, new KeyDescription("DPAD Left", FontAwesome.Solid.ChevronLeft));
            layout.Keys.Add(MIDletActionV2.NokiaRight, new KeyDescription("DPAD Right", FontAwesome.Solid.ChevronRight));
            // A key is described either by an icon or by a short text label; the OK and soft keys
            // use text.
            layout.Keys.Add(MIDletActionV2.NokiaFire, new KeyDescription("OK key", "OK"));
            layout.Keys.Add(MIDletActionV2.NokiaSoft1, new KeyDescription("Left soft key", "L"));
            layout.Keys.Add(MIDletActionV2.NokiaSoft2, new KeyDescription("Right soft key", "R"));
            layout.Keys.Add(MIDletActionV2.NokiaClear, new KeyDescription("Clear (\"C\" key)", "C"));
            layout.Keys.Add(MIDletActionV2.NokiaAccept, new KeyDescription("Call button ( \uF095 )", FontAwesome.Solid.Phone));
            layout.Keys.Add(MIDletActionV2.NokiaSoft3, new KeyDescription("Symbian ^3 menu", FontAwesome.Solid.Bars));

            layout.Keys.Add(MIDletActionV2.One, new KeyDescription("Number 1", "1"));
            layout.Keys.Add(MIDletActionV2.Two, new KeyDescription("Number 2", "2"));
            layout.Keys.Add(MIDletActionV2.Three, new KeyDescription("Number 3", "3"));
            layout.Keys.Add(MIDletActionV2.Four, new KeyDescription("Number 4", "4"));
            layout.Keys.Add(MIDletActionV2.Five, new KeyDescription("Number 5", "5"));
            layout.Keys.Add(MIDletActionV2.Six, new KeyDescription("Number 6", "6"));
            layout.Keys.Add(MIDletActionV2.Seven, new KeyDescription("Number 7", "7"));
            layout.Keys.Add(MIDletActionV2.Eight, new KeyDescription("Number 8", "8"));
            layout.Keys.Add(MIDletActionV2.Nine, new KeyDescription("Number 9", "9"));
            layout.Keys.Add(MIDletActionV2.Star, new KeyDescription("Number *", "*"));
            layout.Keys.Add(MIDletActionV2.Zero, new KeyDescription("Number 0", "0"));
            layout.Keys.Add(MIDletActionV2.Pound, new KeyDescription("Number #", "#"));

            // ToList copies the static array into a new list for this layout, so adding or
            // removing bindings on the layout leaves NokiaDefaultBinds unchanged.
            layout.Bindings = NokiaDefaultBinds.ToList();

            // Two grids of nullable ints: the first has three rows of three, the second four rows
            // of three. The value types allow cells to be empty, although none here are.
            layout.PhysicalLayout = new int?[][,]
            {
                new int?[,]
                {
                    {  -6,   -1,  -7   },
                    {  -3,   -5,  -4   },
                    { -10,   -2,  -8   },
                },
                new int?[,]
                {
                    {  49,   50,  51   },
                    {  52,   53,  54   },
                    {  55,   56,  57   },
                    {  42,   48,  35   },
                }
            };

            // The returned layout holds the twenty-two key descriptions added above, the copied
            // bindings and both grids.
            return layout;
        }
    }

    /// <summary>
    /// A new Guid is built on every read, but always from the same string, so the value stays
    /// stable across calls and runs.
    /// </summary>
    public static Guid NokiaLayoutGuid => new Guid("1cd193e7-ae7c-493f-b712-0de80f521f13");

    /// <summary>
    /// Public, static and mutable, shared by every call to Nokia, which copies it. Each digit has a
    /// top-row number key and a numeric-keypad key. The keypad mapping is flipped vertically so the
    /// phone's top row matches the keypad's top row: One uses Keypad7, Seven uses Keypad1, and Zero
    /// uses Keypad0. Joystick and hat entries are offsets from the first button, so
    /// FirstJoystickButton + 2 is Fire. NokiaSoft3, NokiaClear and NokiaAccept have only keyboard
    /// bindings. Ctrl+M and Delete are also used by GlobalKeyBindings.
    /// </summary>
    public static MIDletBinding[] NokiaDefaultBinds = [
        new MIDletBinding(InputKey.Up, MIDletActionV2.NokiaUp),
        new MIDletBinding(InputKey.FirstJoystickHatUpButton + 1, MIDletActionV2.NokiaUp),
        new MIDletBinding(InputKey.MidiG2, MIDletActionV2.NokiaUp),
        new MIDletBinding(InputKey.Down, MIDletActionV2.NokiaDown),
        new MIDletBinding(InputKey.FirstJoystickHatDownButton + 1, MIDletActionV2.NokiaDown),
        new MIDletBinding(InputKey.MidiGSharp2, MIDletActionV2.NokiaDown),
        new MIDletBinding(InputKey.Left, MIDletActionV2.NokiaLeft),
        new MIDletBinding(InputKey.FirstJoystickHatLeftButton + 1, MIDletActionV2.NokiaLeft),
        new MIDletBinding(InputKey.MidiFSharp2, MIDletActionV2.NokiaLeft),
        new MIDletBinding(InputKey.Right, MIDletActionV2.NokiaRight),
        new MIDletBinding(InputKey.FirstJoystickHatRightButton + 1, MIDletActionV2.NokiaRight),
        new MIDletBinding(InputKey.MidiA2, MIDletActionV2.NokiaRight),
        new MIDletBinding(InputKey.Enter, MIDletActionV2.NokiaFire),
        new MIDletBinding(InputKey.FirstJoystickButton + 2, MIDletActionV2.NokiaFire),
        new MIDletBinding(InputKey.MidiCSharp2, MIDletActionV2.NokiaFire),
        new MIDletBinding(InputKey.Space, MIDletActionV2.NokiaFire),
        new MIDletBinding(InputKey.F1, MIDletActionV2.NokiaSoft1),
        new MIDletBinding(InputKey.FirstJoystickButton + 1, MIDletActionV2.NokiaSoft1),
        new MIDletBinding(InputKey.MidiC2, MIDletActionV2.NokiaSoft1),
        new MIDletBinding(InputKey.F2, MIDletActionV2.NokiaSoft2),
        new MIDletBinding(InputKey.FirstJoystickButton + 3, MIDletActionV2.NokiaSoft2),
        new MIDletBinding(InputKey.MidiD2, MIDletActionV2.NokiaSoft2),
        new MIDletBinding(new KeyCombination(InputKey.Control, InputKey.M), MIDletActionV2.NokiaSoft3),
        new MIDletBinding(InputKey.Delete, MIDletActionV2.NokiaClear),
        new MIDletBinding(InputKey.F3, MIDletActionV2.NokiaAccept),
        new MIDletBinding(InputKey.Number1, MIDletActionV2.One),
        new MIDletBinding(InputKey.Keypad7, MIDletActionV2.One),
        new MIDletBinding(InputKey.MidiF1, MIDletActionV2.One),
        new MIDletBinding(InputKey.FirstJoystickButton + 5, MIDletActionV2.One),
        new MIDletBinding(InputKey.Number2, MIDletActionV2.Two),
        new MIDletBinding(InputKey.Keypad8, MIDletActionV2.Two),
        new MIDletBinding(InputKey.MidiG1, MIDletActionV2.Two),
        new MIDletBinding(InputKey.Number3, MIDletActionV2.Three),
        new MIDletBinding(InputKey.Keypad9, MIDletActionV2.Three),
        new MIDletBinding(InputKey.MidiASharp1, MIDletActionV2.Three),
        new MIDletBinding(InputKey.FirstJoystickButton + 6, MIDletActionV2.Three),
        new MIDletBinding(InputKey.Number4, MIDletActionV2.Four),
        new MIDletBinding(InputKey.Keypad4, MIDletActionV2.Four),
        new MIDletBinding(InputKey.MidiFSharp1, MIDletActionV2.Four),
        new MIDletBinding(InputKey.Number5, MIDletActionV2.Five),
        new MIDletBinding(InputKey.Keypad5, MIDletActionV2.Five),
        new MIDletBinding(InputKey.MidiDSharp2, MIDletActionV2.Five),
        new MIDletBinding(InputKey.Number6, MIDletActionV2.Six),
        new MIDletBinding(InputKey.Keypad6, MIDletActionV2.Six),
        new MIDletBinding(InputKey.MidiA1, MIDletActionV2.Six),
        new MIDletBinding(InputKey.Number7, MIDletActionV2.Seven),
        new MIDletBinding(InputKey.Keypad1, MIDletActionV2.Seven),
        new MIDletBinding(InputKey.MidiE1, MIDletActionV2.Seven),
        new MIDletBinding(InputKey.FirstJoystickButton + 7, MIDletActionV2.Seven),
        new MIDletBinding(InputKey.Number8, MIDletActionV2.Eight),
        new MIDletBinding(InputKey.Keypad2, MIDletActionV2.Eight),
        new MIDletBinding(InputKey.MidiGSharp1, MIDletActionV2.Eight),
        new MIDletBinding(InputKey.Number9, MIDletActionV2.Nine),
        new MIDletBinding(InputKey.Keypad3, MIDletActionV2.Nine),
        new MIDletBinding(InputKey.MidiB1, MIDletActionV2.Nine),
        new MIDletBinding(InputKey.FirstJoystickButton + 8, MIDletActionV2.Nine),
        new MIDletBinding(InputKey.Minus, MIDletActionV2.Star),
        new MIDletBinding(InputKey.KeypadMultiply, MIDletActionV2.Star),
        new MIDletBinding(InputKey.MidiB2, MIDletActionV2.Star),
        new MIDletBinding(InputKey.Number0, MIDletActionV2.Zero),
        new MIDletBinding(InputKey.Keypad0, MIDletActionV2.Zero),
        new MIDletBinding(InputKey.MidiCSharp3, MIDletActionV2.Zero),
        new MIDletBinding(InputKey.Plus, MIDletActionV2.Pound),
        new MIDletBinding(InputKey.KeypadPlus, MIDletActionV2.Pound),
        new MIDletBinding(InputKey.MidiDSharp3, MIDletActionV2.Pound),
    ];
}
