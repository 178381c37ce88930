// Stand-in for the engine's layout and animation enums (Anchor, Axes, Easing, FillMode, Direction).
namespace osu.Framework.Graphics;

[Flags]
public enum Anchor
{
    y0 = 1,
    y1 = 2,
    y2 = 4,
    x0 = 8,
    x1 = 16,
    x2 = 32,

    TopLeft = y0 | x0,
    TopCentre = y0 | x1,
    TopRight = y0 | x2,
    CentreLeft = y1 | x0,
    Centre = y1 | x1,
    CentreRight = y1 | x2,
    BottomLeft = y2 | x0,
    BottomCentre = y2 | x1,
    BottomRight = y2 | x2,
}

public static class AnchorExtensions
{
    /// <summary>The anchor on the other side on both axes (centre stays centre).</summary>
    public static Anchor Opposite(this Anchor anchor)
    {
        var y = (anchor & Anchor.y0) != 0 ? Anchor.y2 : (anchor & Anchor.y2) != 0 ? Anchor.y0 : anchor & Anchor.y1;
        var x = (anchor & Anchor.x0) != 0 ? Anchor.x2 : (anchor & Anchor.x2) != 0 ? Anchor.x0 : anchor & Anchor.x1;
        return x | y;
    }
}

[Flags]
public enum Axes
{
    None = 0,
    X = 1,
    Y = 2,
    Both = X | Y,
}

public enum Direction
{
    Horizontal = 0,
    Vertical = 1,
}

public enum FillMode
{
    Fill,
    Stretch,
    Fit,
}

public enum Easing
{
    None,
    Out,
    OutCubic,
    InOutCubic,
    InQuint,
    OutQuint,
    InSine,
    InOutSine,
    InExpo,
    OutExpo,
}
