/*
 * Lists gamepad kinds; the Generic and Xbox labels name their face-button scheme.
 */
using System.ComponentModel;

namespace MahoLator.Game.Models;

public enum GamepadKind
{
    [Description("Generic gamepad (1234)")]
    Generic,

    [Description("Xbox gamepad (XABY)")]
    Xbox,

    [Description("DualShock")]
    Dualshock,
}
