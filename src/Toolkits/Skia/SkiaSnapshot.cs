namespace MahoLator.Game.Toolkits.Skia;

/// <summary>
/// Index of a skia snapshot, keyed by handle id; image pixels are stored next to it.
/// </summary>
public class SkiaSnapshot
{
    public Dictionary<int, ImageSnapshot> Images { get; set; } = null!;
    public Dictionary<int, GraphicsSnapshot> Graphicses { get; set; } = null!;
}
