// Stand-in for the engine's MarginPadding: four edge widths.
namespace osu.Framework.Graphics;

public struct MarginPadding : IEquatable<MarginPadding>
{
    public float Top;
    public float Left;
    public float Bottom;
    public float Right;

    public MarginPadding() { }
    public MarginPadding(float all) { Top = Left = Bottom = Right = all; }

    public float Vertical { readonly get => Top + Bottom; set => Top = Bottom = value; }
    public float Horizontal { readonly get => Left + Right; set => Left = Right = value; }
    public readonly float TotalVertical => Top + Bottom;
    public readonly float TotalHorizontal => Left + Right;

    public static MarginPadding operator +(MarginPadding a, MarginPadding b) =>
        new() { Top = a.Top + b.Top, Left = a.Left + b.Left, Bottom = a.Bottom + b.Bottom, Right = a.Right + b.Right };
    public static MarginPadding operator -(MarginPadding a, MarginPadding b) =>
        new() { Top = a.Top - b.Top, Left = a.Left - b.Left, Bottom = a.Bottom - b.Bottom, Right = a.Right - b.Right };
    public static MarginPadding operator *(MarginPadding a, float s) =>
        new() { Top = a.Top * s, Left = a.Left * s, Bottom = a.Bottom * s, Right = a.Right * s };
    public static bool operator ==(MarginPadding a, MarginPadding b) => a.Equals(b);
    public static bool operator !=(MarginPadding a, MarginPadding b) => !a.Equals(b);

    public readonly bool Equals(MarginPadding o) => Top == o.Top && Left == o.Left && Bottom == o.Bottom && Right == o.Right;
    public override readonly bool Equals(object? obj) => obj is MarginPadding m && Equals(m);
    public override readonly int GetHashCode() => HashCode.Combine(Top, Left, Bottom, Right);
    public override readonly string ToString() => $"({Top}, {Left}, {Bottom}, {Right})";
}
