/*
 * Menu entries numbered from zero; every entry except About has a Description attribute.
 */
using System.ComponentModel;
using osu.Framework.Input.Bindings;

namespace MahoLator.Game.Input;

public enum MenuAction
{
    [Description("GitHub (available on request for now)")]
    GitHub,

    About,

    [Description("Emulator settings")]
    Settings,

    [Description("Input settings")]
    InputSettings
}
