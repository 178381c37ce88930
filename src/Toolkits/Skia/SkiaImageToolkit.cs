using System.Runtime.InteropServices;
using MahoLator.Game.Models;
using MahoTrans.Abstractions;
using MahoTrans.Handles;
using MahoTrans.Utils;
using SkiaSharp;

namespace MahoLator.Game.Toolkits.Skia;

/// <summary>
/// Holds the MIDlet's images and graphics contexts under int handles (starting at 1) and measures
/// text in the fonts of the MIDlet's settings. Called on the JVM thread.
/// </summary>
public class SkiaImageToolkit : IImageManager, IFontManager
{
    public readonly Dictionary<int, ISkiaImage> Images = new();
    public readonly Dictionary<int, SkiaGraphics> Graphicses = new();

    /// <summary>
    /// Height of the soft keys bar, which covers the bottom of a canvas that is not fullscreen.
    /// </summary>
    public readonly int SoftKeysPanelHeight;

    private readonly FontProperties fonts;
    private readonly SKTypeface typeface;
    private readonly SKPaint measure = new() { IsAntialias = true };

    public SkiaImageToolkit(FontProperties fonts, int softKeysPanelHeight)
    {
        this.fonts = fonts;
        SoftKeysPanelHeight = softKeysPanelHeight;
        // A family that is not installed falls back to the system's default one.
        typeface = fonts.Font switch
        {
            LcduiFont.NokiaSans => SKTypeface.FromFamilyName("Nokia Sans") ?? SKTypeface.Default,
            _ => SKTypeface.Default,
        };
    }

    #region Images

    public ImageHandle CreateBuffer(int width, int height) => add(new SkiaCanvas(width, height));

    public ImageHandle CreateBitmap(ReadOnlySpan<sbyte> file) => add(new SkiaBitmap(MemoryMarshal.Cast<sbyte, byte>(file)));

    public ImageHandle CreateBitmap(int[] argb, int width, int height, bool alpha) => add(ToBitmap(argb, width, height, alpha));

    /// <summary>
    /// Without alpha every pixel is made opaque.
    /// </summary>
    public static SkiaBitmap ToBitmap(int[] argb, int width, int height, bool alpha)
        => SkiaBitmap.Create(alpha ? argb : argb.Select(x => x | unchecked((int)0xFF000000)).ToArray(), width, height, alpha);

    public ImageHandle CreateCopy(ImageHandle image) => add(new SkiaBitmap(Images[image]));

    private ImageHandle add(ISkiaImage image) => new(Images.Push(image, 1));

    /// <summary>
    /// Contexts drawing on the image are released with it.
    /// </summary>
    public void ReleaseImage(ImageHandle image)
    {
        if (!Images.Remove(image, out var img))
            return;
        if (img is SkiaCanvas canvas)
        {
            foreach (var id in Graphicses.Where(x => x.Value.Canvas == canvas.Canvas).Select(x => x.Key).ToArray())
                Graphicses.Remove(id);
        }
        img.Dispose();
    }

    public int GetWidth(ImageHandle image) => Images[image].Width;

    public int GetHeight(ImageHandle image) => Images[image].Height;

    public bool IsMutable(ImageHandle image) => Images[image].Mutable;

    /// <summary>
    /// Reads a region as 0xAARRGGBB into target, row i at offset + i * scanlength.
    /// </summary>
    public unsafe void CopyRgb(ImageHandle image, int[] target, int offset, int scanlength, int x, int y, int width, int height)
    {
        if (width <= 0 || height <= 0)
            return;

        using var pixmap = Images[image].GetPixels();
        var rows = new int[width * height];
        // Bgra8888 laid out little-endian is an ARGB int.
        var info = new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Unpremul);
        if (x < 0 || y < 0 || x + width > pixmap.Width || y + height > pixmap.Height)
            throw new ArgumentException("Region is outside the image.");
        fixed (int* ptr = rows)
            pixmap.ReadPixels(info, (IntPtr)ptr, width * 4, x, y);

        bool swap = SKImageInfo.PlatformColorType == SKColorType.Bgra8888;
        for (int row = 0; row < height; row++)
        {
            for (int col = 0; col < width; col++)
            {
                uint p = (uint)rows[row * width + col];
                // Undoes the red/blue swap that images hold on BGRA platforms.
                if (swap)
                    p = (p & 0xFF00FF00) | ((p >> 16) & 0xFF) | ((p & 0xFF) << 16);
                target[offset + row * scanlength + col] = (int)p;
            }
        }
    }

    /// <summary>
    /// An image's pixels at this moment, to draw it elsewhere (or onto itself).
    /// </summary>
    public SKImage Snapshot(ISkiaImage image) => image switch
    {
        SkiaBitmap bitmap => SKImage.FromPixelCopy(bitmap.GetPixels()),
        SkiaCanvas canvas => canvas.Surface.Snapshot(),
        _ => throw new ArgumentException(),
    };

    #endregion

    #region Graphics

    /// <summary>
    /// Each call makes a new context. Immutable images throw.
    /// </summary>
    public GraphicsHandle GetGraphics(ImageHandle image)
    {
        var graphics = Images[image].ToGraphics();
        graphics.Toolkit = this;
        return new GraphicsHandle(Graphicses.Push(graphics, 1));
    }

    public IGraphics ResolveGraphics(GraphicsHandle graphics) => Graphicses[graphics];

    public void ReleaseGraphics(GraphicsHandle graphics) => Graphicses.Remove(graphics);

    #endregion

    #region Fonts

    private int pixelSize(FontSize size) => size switch
    {
        FontSize.Large => fonts.Large,
        FontSize.Small => fonts.Small,
        _ => fonts.Medium,
    };

    /// <summary>
    /// Sets up a paint for text of this style and size. Bold and italic are synthesized.
    /// </summary>
    public void ApplyFont(SKPaint paint, FontStyle style, FontSize size)
    {
        paint.Typeface = typeface;
        paint.TextSize = pixelSize(size);
        paint.FakeBoldText = (style & FontStyle.Bold) != 0;
        paint.TextSkewX = (style & FontStyle.Italic) != 0 ? -0.25f : 0;
    }

    public int GetFontHeight(FontSize size)
    {
        ApplyFont(measure, FontStyle.Plain, size);
        var metrics = measure.FontMetrics;
        return (int)MathF.Ceiling(metrics.Descent - metrics.Ascent);
    }

    public int GetBaseline(FontSize size)
    {
        ApplyFont(measure, FontStyle.Plain, size);
        return (int)MathF.Ceiling(-measure.FontMetrics.Ascent);
    }

    public int GetStringWidth(string text, FontStyle style, FontSize size)
    {
        ApplyFont(measure, style, size);
        return (int)MathF.Round(measure.MeasureText(text));
    }

    #endregion
}
