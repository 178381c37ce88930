// Stand-in for small engine user-interface types: CircularProgress, MenuItem, MenuState and FrameworkColour.
using osu.Framework.Bindables;
using osu.Framework.Localisation;

namespace osu.Framework.Graphics.UserInterface;

public partial class CircularProgress : Drawable
{
    public double Progress { get; set; }
    public float InnerRadius { get; set; } = 1;
    public bool RoundedCaps { get; set; }
}

public class MenuItem
{
    public readonly Bindable<LocalisableString> Text = new();
}

public enum MenuState
{
    Closed,
    Open,
}

public static class FrameworkColour
{
    /// <summary>
    /// Only one of osu!framework's colours exists in this stub.
    /// </summary>
    public static readonly Colour4 YellowGreen = new(0.6f, 0.8f, 0.2f, 1);
}
