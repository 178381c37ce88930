namespace MahoLator.Game.Toolkits.Skia;

/// <summary>
/// A copy of an image's pixels, RGBA8888 row by row without padding, as flushed to the screen.
/// </summary>
public class SkiaBuffer
{
    public readonly byte[] Data;
    public readonly int Width;
    public readonly int Height;

    public SkiaBuffer(byte[] data, int width, int height)
    {
        Data = data;
        Width = width;
        Height = height;
    }
}
