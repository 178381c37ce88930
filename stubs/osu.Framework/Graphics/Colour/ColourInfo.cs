// Stand-in for the engine's ColourInfo: one colour per corner.
using osuTK.Graphics;

namespace osu.Framework.Graphics.Colour;

/// <summary>
/// The engine's ColourInfo keeps its corners as SRGBColour, whereas here they are plain Colour4
/// values and are averaged directly on their components.
/// </summary>
public struct ColourInfo : IEquatable<ColourInfo>
{
    public Colour4 TopLeft;
    public Colour4 TopRight;
    public Colour4 BottomLeft;
    public Colour4 BottomRight;
    public bool HasSingleColour;

    public static ColourInfo SingleColour(Colour4 c) =>
        new() { TopLeft = c, TopRight = c, BottomLeft = c, BottomRight = c, HasSingleColour = true };

    public static ColourInfo GradientVertical(Colour4 top, Colour4 bottom) =>
        new() { TopLeft = top, TopRight = top, BottomLeft = bottom, BottomRight = bottom, HasSingleColour = top == bottom };

    public static ColourInfo GradientHorizontal(Colour4 left, Colour4 right) =>
        new() { TopLeft = left, BottomLeft = left, TopRight = right, BottomRight = right, HasSingleColour = left == right };

    /// <summary>The average of the four corners.</summary>
    public readonly Colour4 AverageColour => new(
        (TopLeft.R + TopRight.R + BottomLeft.R + BottomRight.R) / 4, (TopLeft.G + TopRight.G + BottomLeft.G + BottomRight.G) / 4,
        (TopLeft.B + TopRight.B + BottomLeft.B + BottomRight.B) / 4, (TopLeft.A + TopRight.A + BottomLeft.A + BottomRight.A) / 4);

    public static implicit operator ColourInfo(Color4 c) => SingleColour(c);
    public static explicit operator Color4(ColourInfo c) => c.HasSingleColour ? c.TopLeft : c.AverageColour;
    public static explicit operator Colour4(ColourInfo c) => c.HasSingleColour ? c.TopLeft : c.AverageColour;

    public static bool operator ==(ColourInfo a, ColourInfo b) => a.Equals(b);
    public static bool operator !=(ColourInfo a, ColourInfo b) => !a.Equals(b);
    public readonly bool Equals(ColourInfo o) =>
        TopLeft == o.TopLeft && TopRight == o.TopRight && BottomLeft == o.BottomLeft && BottomRight == o.BottomRight;
    public override readonly bool Equals(object? obj) => obj is ColourInfo c && Equals(c);
    public override readonly int GetHashCode() => HashCode.Combine(TopLeft, TopRight, BottomLeft, BottomRight);
}
