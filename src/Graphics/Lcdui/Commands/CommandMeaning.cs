namespace MahoLator.Game.Graphics.Lcdui.Commands;

/// <summary>
/// Describes the purpose of the command for the platform device.
/// </summary>
public enum CommandMeaning
{
    /// <summary>
    /// Represents affirmative behaviors, such as OK or YES.
    /// </summary>
    Positive = 1,

    /// <summary>
    /// Represents negative answers or behaviors in response to a
    /// request, such as "Cancel" or "NO"
    /// </summary>
    Negative = 2,

    /// <summary>
    /// Other or auxiliary type
    /// </summary>
    Auxiliary = 3
}
