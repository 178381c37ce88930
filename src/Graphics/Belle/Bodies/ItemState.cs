#nullable enable

namespace MahoLator.Game.Graphics.Belle.Bodies;

/// <summary>
/// Two-bit value; Triggered has both the Hovered and Focused bits set.
/// </summary>
public enum ItemState
{
    /// <summary>
    /// No actions done on element.
    /// </summary>
    Idle = 0b00,

    /// <summary>
    /// The pointer or finger is hovering above the element.
    /// </summary>
    Hovered = 0b01,

    /// <summary>
    /// Keyboard is navigating between visible elements, arrived at this one.
    /// </summary>
    Focused = 0b10,

    /// <summary>
    /// Pressed or selected the element.
    /// </summary>
    Triggered = 0b11
}
