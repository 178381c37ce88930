/*
 * Mutable drawing target backed by an SKSurface, created at a given size and cleared to white or
 * to a packed ARGB colour. SkiaGraphics draws onto it through ToGraphics, GetPixels views the
 * surface memory and GetBuffer copies it.
 */
using SkiaSharp;

namespace MahoLator.Game.Toolkits.Skia;

public sealed class SkiaCanvas : ISkiaImage, IDisposable
{
    public readonly SKSurface Surface;
    public readonly SKCanvas Canvas;

    public SkiaCanvas(int width, int height)
    {
        Width = width;
        Height = height;
        SKImageInfo info = new(width, height);
        Surface = SKSurface.Create(info);
        Canvas = Surface.Canvas;
        Canvas.Clear(SKColors.White);
    }

    public SkiaCanvas(int width, int height, uint colour)
    {
        Width = width;
        Height = height;
        SKImageInfo info = new(width, height);
        Surface = SKSurface.Create(info);
        Canvas = Surface.Canvas;
        // Unpacks 0xAARRGGBB: for 0x80FF2000 this gives a=0x80, r=0xFF, g=0x20, b=0x00.
        byte b = (byte)((colour      ) & 0xFF);
        byte g = (byte)((colour >>  8) & 0xFF);
        byte r = (byte)((colour >> 16) & 0xFF);
        byte a = (byte)((colour >> 24) & 0xFF);
        // Where the platform keeps BGRA, red and blue reach the SKColor constructor swapped, so
        // the canvas bytes read as RGBA, as in SkiaGraphics.
        Canvas.Clear(SKImageInfo.PlatformColorType == SKColorType.Bgra8888 ? new(b, g, r, a) : new(r, g, b, a));
    }

    public void Dispose()
    {
        // Disposes the canvas before the surface it was obtained from.
        Canvas.Dispose();
        Surface.Dispose();
    }

    public int Width { get; }

    public int Height { get; }

    public bool Mutable => true;

    public bool PremultipliedAlpha => true;

    public SkiaGraphics ToGraphics()
    {
        return new(this);
    }

    public SKPixmap GetPixels()
    {
        return Surface.PeekPixels();
    }

    /// <summary>
    /// Copies the surface bytes into a new array, so the buffer stays valid after later drawing or
    /// disposal.
    /// </summary>
    public SkiaBuffer GetBuffer()
    {
        using SKPixmap p = Surface.PeekPixels();
        return new(p.GetPixelSpan().ToArray(), Width, Height);
    }
}
