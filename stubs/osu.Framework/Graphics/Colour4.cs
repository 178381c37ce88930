// Stand-in for the engine's Colour4: an RGBA float colour.
using osu.Framework.Graphics.Colour;
using osuTK.Graphics;

namespace osu.Framework.Graphics;

public readonly struct Colour4 : IEquatable<Colour4>
{
    public readonly float R, G, B, A;

    public Colour4(float r, float g, float b, float a) { R = r; G = g; B = b; A = a; }
    public Colour4(byte r, byte g, byte b, byte a) : this(r / 255f, g / 255f, b / 255f, a / 255f) { }

    public static Colour4 White => new(1f, 1f, 1f, 1f);
    public static Colour4 Black => new(0f, 0f, 0f, 1f);
    public static Colour4 Gray => new((byte)128, (byte)128, (byte)128, (byte)255);
    public static Colour4 LightGray => new((byte)211, (byte)211, (byte)211, (byte)255);
    public static Colour4 Lime => new(0f, 1f, 0f, 1f);
    public static Colour4 OrangeRed => new((byte)255, (byte)69, (byte)0, (byte)255);
    public static Colour4 Cyan => new(0f, 1f, 1f, 1f);
    public static Colour4 Yellow => new(1f, 1f, 0f, 1f);
    public static Colour4 Red => new(1f, 0f, 0f, 1f);

    public Colour4 Opacity(float alpha) => new(R, G, B, alpha);
    public Colour4 MultiplyAlpha(float factor) => new(R, G, B, A * factor);

    public static implicit operator Color4(Colour4 c) => new(c.R, c.G, c.B, c.A);
    public static implicit operator Colour4(Color4 c) => new(c.R, c.G, c.B, c.A);
    public static implicit operator ColourInfo(Colour4 c) => ColourInfo.SingleColour(c);

    public static bool operator ==(Colour4 a, Colour4 b) => a.Equals(b);
    public static bool operator !=(Colour4 a, Colour4 b) => !a.Equals(b);
    public bool Equals(Colour4 o) => R == o.R && G == o.G && B == o.B && A == o.A;
    public override bool Equals(object? obj) => obj is Colour4 c && Equals(c);
    public override int GetHashCode() => HashCode.Combine(R, G, B, A);
    public override string ToString() => $"(R {R}, G {G}, B {B}, A {A})";
}
