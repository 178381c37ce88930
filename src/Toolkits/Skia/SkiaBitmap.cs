/*
 * Immutable Skia image that owns a private copy of its pixels: each constructor copies, through
 * SKImage.FromPixelCopy, from an encoded file, another SKImage, a bitmap or canvas, or raw ARGB
 * memory, converting to RGBA where the platform stores BGRA. Readers reach pixels through
 * GetPixels or as a copied SkiaBuffer, and drawing onto it is refused.
 */
using SkiaSharp;

namespace MahoLator.Game.Toolkits.Skia;

public sealed class SkiaBitmap : ISkiaImage, IDisposable
{
    public readonly SKImage Image;

    public SkiaBitmap(ReadOnlySpan<byte> file)
    {
        using var bitmap = SKBitmap.Decode(file);
        using SKPixmap pixmap = bitmap.PeekPixels();
        // On BGRA platforms the decoded pixels are converted to RGBA before the copy, matching the
        // byte order SkiaCanvas produces.
        if(SKImageInfo.PlatformColorType == SKColorType.Bgra8888) {
            using SKPixmap p2 = pixmap.WithColorType(SKColorType.Rgba8888);
            Image = SKImage.FromPixelCopy(p2);
        } else {
            Image = SKImage.FromPixelCopy(pixmap);
        }
        PremultipliedAlpha = true;
        Width = Image.Width;
        Height = Image.Height;
    }

    public SkiaBitmap(SKImage img, bool premultipliedAlpha)
    {
        using SKPixmap pixmap = img.PeekPixels();
        Image = SKImage.FromPixelCopy(pixmap);
        Width = Image.Width;
        Height = Image.Height;
        PremultipliedAlpha = premultipliedAlpha;
    }

    public SkiaBitmap(ISkiaImage copyFrom)
    {
        if (copyFrom is SkiaBitmap bitmap)
        {
            using SKPixmap pixmap = bitmap.Image.PeekPixels();
            Image = SKImage.FromPixelCopy(pixmap);
            PremultipliedAlpha = bitmap.PremultipliedAlpha;
        }
        else if (copyFrom is SkiaCanvas canvas)
        {
            using SKPixmap pixmap = canvas.GetPixels();
            Image = SKImage.FromPixelCopy(pixmap);
            PremultipliedAlpha = true;
        }
        else
        {
            // Only SkiaBitmap and SkiaCanvas sources are supported; any other ISkiaImage throws.
            throw new ArgumentException();
        }
        Width = Image.Width;
        Height = Image.Height;
    }

    /// <summary>
    /// Reads caller memory as BGRA, which is how 32-bit ARGB integers lie in memory on
    /// little-endian hardware; the source only needs to stay valid until FromPixelCopy returns.
    /// </summary>
    public unsafe SkiaBitmap(void* argb, int width, int height, bool alpha, bool convertColorspace = true, SKAlphaType alphaType = SKAlphaType.Unpremul)
    {
        IntPtr ptr = new(argb);
        var info = new SKImageInfo(width, height, SKColorType.Bgra8888, alphaType);
        var pixmap = new SKPixmap(info, ptr, info.RowBytes);
        if(convertColorspace) {
            var converted = pixmap.WithColorType(SKColorType.Rgba8888);
            pixmap.Dispose();
            pixmap = converted;
        }
        Image = SKImage.FromPixelCopy(pixmap);
        pixmap.Dispose();
        PremultipliedAlpha = false;
        Width = Image.Width;
        Height = Image.Height;
    }

    public static unsafe SkiaBitmap Create(int[] argb, int width, int height, bool alpha)
    {
        fixed (void* ptr = argb)
        {
            // The int overload converts to RGBA only on BGRA platforms, while the byte overload
            // below takes the default conversion; fixed pins the array just long enough for the
            // copy.
            return new SkiaBitmap(ptr, width, height, alpha, SKImageInfo.PlatformColorType == SKColorType.Bgra8888);
        }        
    }

    public static unsafe SkiaBitmap Create(byte[] argb, int width, int height, bool alpha)
    {
        fixed (void* ptr = argb)
        {
            return new SkiaBitmap(ptr, width, height, alpha);
        }        
    }

    public int Width { get; }

    public int Height { get; }

    public bool Mutable => false;

    public bool PremultipliedAlpha { get; }

    public SkiaGraphics ToGraphics()
    {
        throw new InvalidOperationException();
    }

    /// <summary>
    /// The returned pixmap views Image's memory, so it is usable only while this bitmap is
    /// undisposed, and the caller disposes it as GetBuffer does.
    /// </summary>
    public SKPixmap GetPixels()
    {
        return Image.PeekPixels();
    }

    public SkiaBuffer GetBuffer()
    {
        using SKPixmap p = GetPixels();
        return new(p.GetPixelSpan().ToArray(), Width, Height);
    }

    public void Dispose()
    {
        Image.Dispose();
    }
}
