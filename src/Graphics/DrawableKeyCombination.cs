/*
 * Renders one input binding as a rounded badge: a device icon on the left, then a black pill
 * holding one glyph or label per key, with a tooltip naming the device. The gamepad layout setting
 * is bound during load, and from LoadComplete on, each change to it or to Combination rebuilds the
 * badge through onChange. onChange first classifies the whole combination with getTypeFor to pick
 * the icon and tooltip, then maps each key through getKeyDrawable, which draws icons from the
 * texture store and text in a bold font. Both methods compare keys against InputKey range starts
 * from the highest range down, so the order of their checks matters.
 */
using System;
using System.Linq;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Models;
using osu.Framework;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Extensions.EnumExtensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.Textures;
using osu.Framework.Input;
using osu.Framework.Input.Bindings;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Graphics;

public partial class DrawableKeyCombination : CompositeDrawable, IHasTooltip
{
    /// <summary>
    /// Height of the badge, and also the X offset of the key pill, which leaves a square slot on
    /// the left for the device icon.
    /// </summary>
    public const int HEIGHT = 32;

    private readonly Sprite icon;
    private readonly FillFlowContainer content;

    [Resolved]
    private TextureStore textureStore { get; set; } = null!;

    /// <summary>
    /// Bound in load and read only after that; it decides how joystick buttons are named in
    /// getGamepadButtonName.
    /// </summary>
    private Bindable<GamepadKind> gamepadKind = null!;

    [BackgroundDependencyLoader]
    private void load(MLConfig config)
    {
        gamepadKind = config.GetBindable<GamepadKind>(MLGlobalSetting.GamepadKind);
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();
        // Passing true runs onChange at once, so the first render happens here even if Combination
        // was set before loading; later changes to the gamepad setting re-render the button names.
        gamepadKind.BindValueChanged(_ => onChange(), true);
    }

    private KeyCombination keyCombination;

    public KeyCombination Combination
    {
        get => keyCombination;
        set
        {
            keyCombination = value;
            // Before load the texture store and the setting are not ready, so the value is only
            // stored and LoadComplete renders it.
            if (IsLoaded) onChange();
        }
    }

    /// <summary>
    /// Rebuilds the badge from keyCombination: the device icon and tooltip come from the
    /// combination as a whole, the pill content from each key in turn.
    /// </summary>
    private void onChange()
    {
        var type = getTypeFor(keyCombination);

        icon.Texture = getDeviceIcon(type);
        TooltipText = getDeviceTooltip(type);

        // Clearing first keeps repeated calls from stacking old key drawables.
        content.Clear();

        // Keys are shown in the order GetValuesInOrder yields; keys with no drawable
        // (InputKey.None) are skipped, so a combination of only None leaves the pill empty.
        foreach (var key in keyCombination.Keys.GetValuesInOrder().ToArray())
        {
            var drawable = getKeyDrawable(key);
            if (drawable == null) continue;

            content.Add(drawable);
        }
    }

    /// <summary>
    /// Builds the fixed layout once; later only the icon texture, tooltip and pill contents change,
    /// in onChange. Auto-sizing on X lets the badge width follow the key pill.
    /// </summary>
    public DrawableKeyCombination()
    {
        AutoSizeAxes = Axes.X;
        Height = HEIGHT;
        CornerRadius = 10;
        CornerExponent = 8;
        Masking = true;

        AddInternal(new Box
        {
            RelativeSizeAxes = Axes.Both,
            Colour = new Colour4(220, 220, 220, 255)
        });
        // Device icon, 24 px inside the 32 px badge, vertically centred 4 px from the left edge.
        AddInternal(icon = new Sprite
        {
            Size = new Vector2(24),
            Anchor = Anchor.CentreLeft,
            Origin = Anchor.CentreLeft,
            X = 4,
            Colour = Colour4.Black
        });
        // Black rounded pill for the key glyphs, 28 px tall so a 2 px band of the light background
        // shows above and below; it grows with its content, which widens the whole badge.
        AddInternal(new Container
        {
            AutoSizeAxes = Axes.X,
            Anchor = Anchor.CentreLeft,
            Origin = Anchor.CentreLeft,
            Height = 28,
            X = HEIGHT,
            Margin = new MarginPadding { Right = 2 },
            CornerExponent = 8,
            CornerRadius = 8,
            Masking = true,
            Children = new Drawable[]
            {
                new Box
                {
                    RelativeSizeAxes = Axes.Both,
                    Colour = Colour4.Black
                },
                content = new FillFlowContainer
                {
                    Padding = new MarginPadding { Horizontal = 2, Vertical = 2 },
                    RelativeSizeAxes = Axes.Y,
                    AutoSizeAxes = Axes.X,
                    Direction = FillDirection.Horizontal
                }
            }
        });
    }

    /// <summary>
    /// Classifies the combination by its single non-modifier key: modifiers are ignored, and zero
    /// or more than one remaining key gives Unknown. For example Ctrl+S leaves [S] and yields
    /// Keyboard, while A+B or Ctrl alone yield Unknown.
    /// </summary>
    private static InputDeviceType getTypeFor(KeyCombination c)
    {
        var keys = c.Keys.Where(x => !KeyCombination.IsModifierKey(x)).ToArray();
        if (keys.Length != 1) return InputDeviceType.Unknown;

        var key = keys[0];
        if (key == InputKey.None) return InputDeviceType.Unknown;

        // These checks go from the highest InputKey range down, so each only tests a lower bound;
        // moving one below a lower range's check would make that lower range swallow it.
        if (key >= InputKey.FirstTabletAuxiliaryButton) return InputDeviceType.TabletAux;
        if (key >= InputKey.FirstTabletPenButton) return InputDeviceType.TabletPen;
        if (key >= InputKey.MidiA0) return InputDeviceType.Midi;
        if (key >= InputKey.FirstJoystickButton) return InputDeviceType.Gamepad;

        // Below the joystick range, keypad keys count as Numpad, mouse buttons and wheel
        // directions as Mouse, and anything else as Keyboard.
        switch (key)
        {
            case InputKey.Shift:
            case InputKey.LShift:
            case InputKey.RShift:
            case InputKey.Control:
            case InputKey.LControl:
            case InputKey.RControl:
            case InputKey.Alt:
            case InputKey.LAlt:
            case InputKey.RAlt:
            case InputKey.Super:
            case InputKey.LSuper:
            case InputKey.RSuper:
                return InputDeviceType.Unknown;

            case InputKey.Keypad0:
            case InputKey.Keypad1:
            case InputKey.Keypad2:
            case InputKey.Keypad3:
            case InputKey.Keypad4:
            case InputKey.Keypad5:
            case InputKey.Keypad6:
            case InputKey.Keypad7:
            case InputKey.Keypad8:
            case InputKey.Keypad9:
            case InputKey.KeypadDivide:
            case InputKey.KeypadMultiply:
            case InputKey.KeypadMinus:
            case InputKey.KeypadPlus:
            case InputKey.KeypadDecimal:
            case InputKey.KeypadEnter:
                return InputDeviceType.Numpad;

            case InputKey.MouseLeft:
            case InputKey.MouseMiddle:
            case InputKey.MouseRight:
            case InputKey.ExtraMouseButton1:
            case InputKey.ExtraMouseButton2:
            case InputKey.ExtraMouseButton3:
            case InputKey.ExtraMouseButton4:
            case InputKey.ExtraMouseButton5:
            case InputKey.ExtraMouseButton6:
            case InputKey.ExtraMouseButton7:
            case InputKey.ExtraMouseButton8:
            case InputKey.ExtraMouseButton9:
            case InputKey.MouseWheelDown:
            case InputKey.MouseWheelLeft:
            case InputKey.MouseWheelRight:
            case InputKey.MouseWheelUp:
                return InputDeviceType.Mouse;

            default:
                return InputDeviceType.Keyboard;
        }
    }

    /// <summary>
    /// Returns the drawable for one key, or null for InputKey.None, which onChange skips. Device
    /// ranges are tested from the top down as in getTypeFor, and within a range the offset from its
    /// first key plus one gives a 1-based index; for example FirstTabletPenButton + 2 is shown as
    /// "P3".
    /// </summary>
    private Drawable? getKeyDrawable(InputKey key)
    {
        if (key >= InputKey.FirstTabletAuxiliaryButton) return asText($"A{key - InputKey.FirstTabletAuxiliaryButton + 1}");
        if (key >= InputKey.FirstTabletPenButton) return asText($"P{key - InputKey.FirstTabletPenButton + 1}");
        // MIDI keys show their enum name without the "Midi" prefix, with "Sharp" turned into "#".
        if (key >= InputKey.MidiA0)
            return asText(key.ToString()["Midi".Length..].Replace("Sharp", "#"));
        // Each hat direction is its own range from its first button; the first hat uses the
        // matching arrow icon, further hats are labelled by number, such as "DPAD 2 Right" for the
        // second hat.
        if (key >= InputKey.FirstJoystickHatRightButton)
        {
            var n = key - InputKey.FirstJoystickHatRightButton + 1;
            if (n == 1) return asIcon("right");
            return asText($"DPAD {n} Right");
        }

        if (key >= InputKey.FirstJoystickHatLeftButton)
        {
            var n = key - InputKey.FirstJoystickHatLeftButton + 1;
            if (n == 1) return asIcon("left");
            return asText($"DPAD {n} Left");
        }

        if (key >= InputKey.FirstJoystickHatDownButton)
        {
            var n = key - InputKey.FirstJoystickHatDownButton + 1;
            if (n == 1) return asIcon("down");
            return asText($"DPAD {n} Down");
        }

        if (key >= InputKey.FirstJoystickHatUpButton)
        {
            var n = key - InputKey.FirstJoystickHatUpButton + 1;
            if (n == 1) return asIcon("up");
            return asText($"DPAD {n} Up");
        }

        // Axis buttons show a 1-based axis number with the direction as a sign, such as "Axis 1
        // +".
        if (key >= InputKey.FirstJoystickAxisPositiveButton)
            return asText($"Axis {key - InputKey.FirstJoystickAxisPositiveButton + 1} +");
        if (key >= InputKey.FirstJoystickAxisNegativeButton)
            return asText($"Axis {key - InputKey.FirstJoystickAxisNegativeButton + 1} -");
        // Remaining joystick keys are buttons numbered from 1 and named by the selected gamepad
        // layout.
        if (key >= InputKey.FirstJoystickButton) return getGamepadButtonName(key - InputKey.FirstJoystickButton + 1, gamepadKind.Value);
        switch (key)
        {
            case InputKey.None:
                return null;

            case InputKey.Shift:
            case InputKey.LShift:
            case InputKey.RShift:
                return asIcon("shift");

            case InputKey.Control:
            case InputKey.LControl:
            case InputKey.RControl:
                return asIcon("ctrl");

            case InputKey.Alt:
            case InputKey.LAlt:
            case InputKey.RAlt:
                return asIcon("alt");

            case InputKey.Super:
            case InputKey.LSuper:
            case InputKey.RSuper:
                // On Apple platforms the command icon is used; elsewhere a FontAwesome glyph is
                // drawn at 18 px with a 3 px margin on each side, filling the same 24 px as the
                // other icons.
                if (RuntimeInfo.IsApple) return asIcon("cmd");
                return new SpriteIcon
                {
                    Size = new Vector2(18),
                    Margin = new MarginPadding(3),
                    Icon = FontAwesome.Brands.Windows
                };

            case InputKey.Up:
                return asIcon("up");

            case InputKey.Down:
                return asIcon("down");

            case InputKey.Left:
                return asIcon("left");

            case InputKey.Right:
                return asIcon("right");

            case InputKey.Tab:
                return asIcon("tab");

            case InputKey.Escape:
                return asText("Esc");

            case InputKey.BackSpace:
                return asIcon("backspace");

            case InputKey.Delete:
                return asIcon("delete");

            case InputKey.PageUp:
                return asText("PgUp");

            case InputKey.PageDown:
                return asText("PgDn");

            case InputKey.CapsLock:
                return asIcon("capslock");

            // Top-row digits and keypad digits share a label; the device icon chosen by getTypeFor
            // is what tells them apart.
            case InputKey.Number0:
            case InputKey.Keypad0:
                return asText("0");

            case InputKey.Number1:
            case InputKey.Keypad1:
                return asText("1");

            case InputKey.Number2:
            case InputKey.Keypad2:
                return asText("2");

            case InputKey.Number3:
            case InputKey.Keypad3:
                return asText("3");

            case InputKey.Number4:
            case InputKey.Keypad4:
                return asText("4");

            case InputKey.Number5:
            case InputKey.Keypad5:
                return asText("5");

            case InputKey.Number6:
            case InputKey.Keypad6:
                return asText("6");

            case InputKey.Number7:
            case InputKey.Keypad7:
                return asText("7");

            case InputKey.Number8:
            case InputKey.Keypad8:
                return asText("8");

            case InputKey.Number9:
            case InputKey.Keypad9:
                return asText("9");

            case InputKey.KeypadDivide:
                return asText("/");

            case InputKey.KeypadMultiply:
                return asText("*");

            case InputKey.KeypadMinus:
                return asText("-");

            case InputKey.KeypadPlus:
                return asText("+");

            case InputKey.KeypadDecimal:
                return asText(",");

            case InputKey.Enter:
            case InputKey.KeypadEnter:
                return asIcon("enter");

            case InputKey.Space:
                return asIcon("space");

            case InputKey.Tilde:
                return asText("~");

            case InputKey.Minus:
                return asText("-");

            case InputKey.Plus:
                return asText("+");

            case InputKey.BracketLeft:
                return asText("[");

            case InputKey.BracketRight:
                return asText("]");

            case InputKey.Semicolon:
                return asText(";");

            case InputKey.Quote:
                return asText("\"");

            case InputKey.Comma:
                return asText(",");

            case InputKey.Period:
                return asText(".");

            case InputKey.Slash:
                return asText("/");

            case InputKey.BackSlash:
            case InputKey.NonUSBackSlash:
                return asText("\\");

            case InputKey.Mute:
                return asText("Mute");

            case InputKey.VolumeDown:
                return asText("Vol. Down");

            case InputKey.VolumeUp:
                return asText("Vol. Up");

            case InputKey.Stop:
                return asIcon("stop");

            case InputKey.PlayPause:
                return asIcon("playpause");

            case InputKey.TrackNext:
                return asIcon("next");

            case InputKey.TrackPrevious:
                return asIcon("prev");

            // Mouse buttons are numbered with right before middle: left is M1, right M2, middle
            // M3, and extra buttons continue from M4.
            case InputKey.MouseLeft:
                return asText("M1");

            case InputKey.MouseMiddle:
                return asText("M3");

            case InputKey.MouseRight:
                return asText("M2");

            case InputKey.ExtraMouseButton1:
                return asText("M4");

            case InputKey.ExtraMouseButton2:
                return asText("M5");

            case InputKey.ExtraMouseButton3:
                return asText("M6");

            case InputKey.ExtraMouseButton4:
                return asText("M7");

            case InputKey.ExtraMouseButton5:
                return asText("M8");

            case InputKey.ExtraMouseButton6:
                return asText("M9");

            case InputKey.ExtraMouseButton7:
                return asText("M10");

            case InputKey.ExtraMouseButton8:
                return asText("M11");

            case InputKey.ExtraMouseButton9:
                return asText("M12");

            case InputKey.MouseWheelDown:
                return asText("Wheel Down");

            case InputKey.MouseWheelUp:
                return asText("Wheel Up");

            case InputKey.MouseWheelLeft:
                return asText("Wheel Left");

            case InputKey.MouseWheelRight:
                return asText("Wheel Right");

            // Any key not listed falls back to its InputKey enum name.
            default:
                return asText(key.ToString());
        }
    }

    /// <summary>
    /// Maps the device type to a texture name; Unknown shares the keyboard icon, and pen and
    /// auxiliary tablet keys share the stylus icon.
    /// </summary>
    private Texture getDeviceIcon(InputDeviceType type) => getIcon(type switch
    {
        InputDeviceType.Unknown => "kb",
        InputDeviceType.Keyboard => "kb",
        InputDeviceType.Numpad => "numpad",
        InputDeviceType.Mouse => "mouse",
        InputDeviceType.Gamepad => "gamepad",
        InputDeviceType.Midi => "midi",
        InputDeviceType.TabletPen => "stylus",
        InputDeviceType.TabletAux => "stylus",
        _ => string.Empty
    });

    /// <summary>
    /// Text for the badge tooltip, set by onChange together with the icon.
    /// </summary>
    private static string getDeviceTooltip(InputDeviceType type) => type switch
    {
        InputDeviceType.Unknown => "No key bound or multiple devices bound",
        InputDeviceType.Keyboard => "Text keyboard",
        InputDeviceType.Numpad => "Numpad",
        InputDeviceType.Mouse => "Mouse or touchpad",
        InputDeviceType.Gamepad => "Gamepad",
        InputDeviceType.Midi => "MIDI keyboard",
        InputDeviceType.TabletPen => "Tablet pen",
        InputDeviceType.TabletAux => "Tablet auxiliary keypad",
        _ => string.Empty
    };

    /// <summary>
    /// Icons are loaded by name from the Input folder of the texture store as PNG files, so each
    /// name passed to asIcon or chosen by getDeviceIcon needs a matching Input/&lt;name&gt;.png.
    /// </summary>
    private Texture getIcon(string name) => textureStore.Get($"Input/{name}.png");

    /// <summary>
    /// Text labels use a 24 px bold font with 2 px on each side to space them inside the pill.
    /// </summary>
    private static Drawable asText(string text) => new SpriteText
    {
        Font = BelleFonts.BoldNokiaSans.With(size: 24),
        Text = text,
        Margin = new MarginPadding { Horizontal = 2 }
    };

    /// <summary>
    /// Builds a 24 px key icon from the texture store, the same size as text labels.
    /// </summary>
    private Drawable asIcon(string name)
    {
        var margin = new MarginPadding();

        // Ctrl and shift icons get a negative horizontal margin of 2 px, drawing their neighbours
        // closer.
        if (name == "ctrl" || name == "shift")
            margin = new MarginPadding { Horizontal = -2 };

        return new Sprite
        {
            Texture = getIcon(name),
            Size = new Vector2(24),
            Margin = margin
        };
    }

    /// <summary>
    /// Names joystick button n (1-based) for the selected gamepad layout: Generic shows the number,
    /// Xbox maps 1 to 13 to face, shoulder, trigger, menu, stick and guide labels, Dualshock uses
    /// shape icons for 1 to 4 and text for 5 to 13. Numbers past 13 fall back to the plain number,
    /// and any other layout gives an empty drawable.
    /// </summary>
    private Drawable getGamepadButtonName(int n, GamepadKind kind) => kind switch
    {
        GamepadKind.Generic => asText($"{n}"),
        GamepadKind.Xbox => asText(n switch
        {
            1 => "X",
            2 => "A",
            3 => "B",
            4 => "Y",
            5 => "LB",
            6 => "RB",
            7 => "LT",
            8 => "RT",
            9 => "View",
            10 => "Menu",
            11 => "LS",
            12 => "RS",
            13 => "XBOX",
            _ => $"{n}"
        }),
        GamepadKind.Dualshock => n switch
        {
            1 => asIcon("square"),
            2 => asIcon("cross"),
            3 => asIcon("circle"),
            4 => asIcon("triangle"),
            5 => asText("L1"),
            6 => asText("R1"),
            7 => asText("L2"),
            8 => asText("R2"),
            9 => asText("Share"),
            10 => asText("Options"),
            11 => asText("L3"),
            12 => asText("R3"),
            13 => asText("PS"),
            _ => asText($"{n}")
        },
        _ => Empty()
    };

    /// <summary>
    /// Set by onChange from getDeviceTooltip; exposed through IHasTooltip.
    /// </summary>
    public LocalisableString TooltipText { get; set; }
}
