// Stand-in for the engine's FontUsage and IconUsage: font and icon descriptions (no glyphs are loaded).
namespace osu.Framework.Graphics.Sprites;

public readonly record struct FontUsage
{
    public string Family { get; init; }
    public float Size { get; init; }
    public string Weight { get; init; }
    public bool Italics { get; init; }
    public bool FixedWidth { get; init; }

    public FontUsage(string family = null, float size = 20, string weight = null, bool italics = false, bool fixedWidth = false)
    {
        Family = family;
        Size = size;
        Weight = weight;
        Italics = italics;
        FixedWidth = fixedWidth;
    }

    public static FontUsage Default => new(null, 20);

    public FontUsage With(string family = null, float? size = null, string weight = null, bool? italics = null, bool? fixedWidth = null)
        => new(family ?? Family, size ?? Size, weight ?? Weight, italics ?? Italics, fixedWidth ?? FixedWidth);
}

public readonly record struct IconUsage(char Icon, string Family = null, string Weight = null);
