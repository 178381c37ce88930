// Stand-in for osuTK.Graphics.Color4: an RGBA float colour.
namespace osuTK.Graphics;

public struct Color4 : IEquatable<Color4>
{
    public float R, G, B, A;

    public Color4(float r, float g, float b, float a) { R = r; G = g; B = b; A = a; }
    public Color4(byte r, byte g, byte b, byte a) : this(r / 255f, g / 255f, b / 255f, a / 255f) { }

    public static Color4 Transparent => new(1f, 1f, 1f, 0f);
    public static Color4 White => new(1f, 1f, 1f, 1f);
    public static Color4 Black => new(0f, 0f, 0f, 1f);
    public static Color4 Gray => new((byte)128, (byte)128, (byte)128, (byte)255);
    public static Color4 Red => new(1f, 0f, 0f, 1f);

    public static bool operator ==(Color4 a, Color4 b) => a.Equals(b);
    public static bool operator !=(Color4 a, Color4 b) => !a.Equals(b);
    public readonly bool Equals(Color4 other) => R == other.R && G == other.G && B == other.B && A == other.A;
    public override readonly bool Equals(object? obj) => obj is Color4 c && Equals(c);
    public override readonly int GetHashCode() => HashCode.Combine(R, G, B, A);
    public override readonly string ToString() => $"(R {R}, G {G}, B {B}, A {A})";
}
