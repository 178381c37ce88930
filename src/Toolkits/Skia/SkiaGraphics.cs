using MahoTrans.Abstractions;
using MahoTrans.Handles;
using SkiaSharp;

namespace MahoLator.Game.Toolkits.Skia;

/// <summary>
/// A Java graphics context drawing on a mutable image. Several contexts may share one canvas, so
/// each call applies its own clip and restores the canvas afterwards. Translation is done by the
/// caller; only clip and colour are state here.
/// </summary>
public class SkiaGraphics : IGraphics
{
    private readonly SkiaCanvas target;
    private readonly SKPaint stroke = new() { Style = SKPaintStyle.Stroke, StrokeWidth = 0, IsAntialias = false };
    private readonly SKPaint fill = new() { Style = SKPaintStyle.Fill, IsAntialias = false };
    private readonly SKPaint text = new() { Style = SKPaintStyle.Fill, IsAntialias = true };
    private readonly SKPaint images = new() { FilterQuality = SKFilterQuality.None };
    private uint drawColor;

    public SkiaGraphics(SkiaCanvas target)
    {
        this.target = target;
        Clip = new GraphicsClip(0, 0, target.Width, target.Height);
        DrawColor = 0xFF000000;
    }

    public SKCanvas Canvas => target.Canvas;

    public SkiaImageToolkit Toolkit { get; set; } = null!;

    public GraphicsClip Clip { get; set; }

    /// <summary>
    /// 0xAARRGGBB, as Java gives it.
    /// </summary>
    public uint DrawColor
    {
        get => drawColor;
        set
        {
            drawColor = value;
            stroke.Color = fill.Color = text.Color = toSkia(value);
        }
    }

    /// <summary>
    /// Where the platform keeps BGRA, red and blue are handed to skia swapped, so the bytes of a
    /// canvas read as RGBA (SkiaCanvas and SkiaBitmap follow the same rule).
    /// </summary>
    private static SKColor toSkia(uint argb)
    {
        byte a = (byte)(argb >> 24), r = (byte)(argb >> 16), g = (byte)(argb >> 8), b = (byte)argb;
        return SKImageInfo.PlatformColorType == SKColorType.Bgra8888 ? new SKColor(b, g, r, a) : new SKColor(r, g, b, a);
    }

    private SKAutoCanvasRestore begin()
    {
        var restore = new SKAutoCanvasRestore(Canvas, true);
        Canvas.ClipRect(SKRect.Create(Clip.X, Clip.Y, Clip.Width, Clip.Height));
        return restore;
    }

    // Outlines go through pixel centres and cover width + 1 by height + 1 pixels, as in Java.
    private static SKRect outline(int x, int y, int w, int h) => new(x + .5f, y + .5f, x + w + .5f, y + h + .5f);

    public void DrawLine(int x1, int y1, int x2, int y2)
    {
        using var _ = begin();
        Canvas.DrawLine(x1 + .5f, y1 + .5f, x2 + .5f, y2 + .5f, stroke);
        // Skia leaves out the last pixel of a line, Java draws both ends.
        Canvas.DrawPoint(x2 + .5f, y2 + .5f, stroke);
    }

    public void DrawRect(int x, int y, int width, int height)
    {
        using var _ = begin();
        Canvas.DrawRect(outline(x, y, width, height), stroke);
    }

    public void FillRect(int x, int y, int width, int height)
    {
        using var _ = begin();
        Canvas.DrawRect(SKRect.Create(x, y, width, height), fill);
    }

    public void DrawRoundRect(int x, int y, int width, int height, int arcWidth, int arcHeight)
    {
        using var _ = begin();
        Canvas.DrawRoundRect(outline(x, y, width, height), arcWidth / 2f, arcHeight / 2f, stroke);
    }

    public void FillRoundRect(int x, int y, int width, int height, int arcWidth, int arcHeight)
    {
        using var _ = begin();
        Canvas.DrawRoundRect(SKRect.Create(x, y, width, height), arcWidth / 2f, arcHeight / 2f, fill);
    }

    /// <summary>
    /// Java counts angles counter-clockwise from 3 o'clock, skia clockwise, so both are negated.
    /// </summary>
    public void DrawArc(int x, int y, int width, int height, int startAngle, int arcAngle)
    {
        using var _ = begin();
        Canvas.DrawArc(outline(x, y, width, height), -startAngle, -arcAngle, false, stroke);
    }

    public void FillArc(int x, int y, int width, int height, int startAngle, int arcAngle)
    {
        using var _ = begin();
        Canvas.DrawArc(SKRect.Create(x, y, width, height), -startAngle, -arcAngle, true, fill);
    }

    public void FillTriangle(int x1, int y1, int x2, int y2, int x3, int y3)
    {
        using var _ = begin();
        using var path = new SKPath();
        path.MoveTo(x1, y1);
        path.LineTo(x2, y2);
        path.LineTo(x3, y3);
        path.Close();
        Canvas.DrawPath(path, fill);
    }

    public void DrawString(string str, int x, int y, GraphicsAnchor anchor, FontStyle style, FontSize size)
    {
        Toolkit.ApplyFont(text, style, size);
        var metrics = text.FontMetrics;
        float width = text.MeasureText(str);

        float left = x;
        if ((anchor & GraphicsAnchor.Right) != 0)
            left -= width;
        else if ((anchor & GraphicsAnchor.HCenter) != 0)
            left -= width / 2;

        // Java places text by its top, bottom or baseline; skia always draws at the baseline.
        float baseline = y;
        if ((anchor & GraphicsAnchor.Top) != 0)
            baseline -= metrics.Ascent;
        else if ((anchor & GraphicsAnchor.Bottom) != 0)
            baseline -= metrics.Descent;
        else if ((anchor & GraphicsAnchor.VCenter) != 0)
            baseline -= (metrics.Ascent + metrics.Descent) / 2;

        using var _ = begin();
        Canvas.DrawText(str, left, baseline, text);
        if ((style & FontStyle.Underlined) != 0)
            Canvas.DrawLine(left, baseline + 1.5f, left + width, baseline + 1.5f, stroke);
    }

    public void DrawImage(ImageHandle image, int x, int y, GraphicsAnchor anchor)
    {
        var source = Toolkit.Images[image];
        var (left, top) = place(x, y, source.Width, source.Height, anchor);
        using var img = Toolkit.Snapshot(source);
        using var _ = begin();
        Canvas.DrawImage(img, left, top, images);
    }

    /// <summary>
    /// Draws a part of an image, mirrored and/or rotated clockwise as MIDP sprites are. The anchor
    /// applies to the transformed size.
    /// </summary>
    public void DrawRegion(ImageHandle image, int xSrc, int ySrc, int width, int height, SpriteTransform transform, int xDst, int yDst, GraphicsAnchor anchor)
    {
        // Maps the region's own coordinates (u, v) to those of the drawn box.
        SKMatrix m = transform switch
        {
            SpriteTransform.None => new SKMatrix(1, 0, 0, 0, 1, 0, 0, 0, 1),
            SpriteTransform.Rot90 => new SKMatrix(0, -1, height, 1, 0, 0, 0, 0, 1),
            SpriteTransform.Rot180 => new SKMatrix(-1, 0, width, 0, -1, height, 0, 0, 1),
            SpriteTransform.Rot270 => new SKMatrix(0, 1, 0, -1, 0, width, 0, 0, 1),
            SpriteTransform.Mirror => new SKMatrix(-1, 0, width, 0, 1, 0, 0, 0, 1),
            SpriteTransform.MirrorRot90 => new SKMatrix(0, -1, height, -1, 0, width, 0, 0, 1),
            SpriteTransform.MirrorRot180 => new SKMatrix(1, 0, 0, 0, -1, height, 0, 0, 1),
            SpriteTransform.MirrorRot270 => new SKMatrix(0, 1, 0, 1, 0, 0, 0, 0, 1),
            _ => throw new ArgumentOutOfRangeException(nameof(transform), transform, null),
        };
        bool swapped = m.ScaleX == 0;
        var (left, top) = place(xDst, yDst, swapped ? height : width, swapped ? width : height, anchor);

        using var img = Toolkit.Snapshot(Toolkit.Images[image]);
        using var _ = begin();
        Canvas.Translate(left, top);
        Canvas.Concat(ref m);
        Canvas.DrawImage(img, SKRect.Create(xSrc, ySrc, width, height), SKRect.Create(0, 0, width, height), images);
    }

    /// <summary>
    /// Draws 0xAARRGGBB pixels; scanlength may be negative. Without alpha every pixel is opaque.
    /// </summary>
    public void DrawRgb(int[] rgb, int offset, int scanlength, int x, int y, int width, int height, bool alpha)
    {
        if (width <= 0 || height <= 0)
            return;

        var pixels = new int[width * height];
        for (int row = 0; row < height; row++)
            Array.Copy(rgb, offset + row * scanlength, pixels, row * width, width);

        using var bitmap = SkiaImageToolkit.ToBitmap(pixels, width, height, alpha);
        using var _ = begin();
        Canvas.DrawImage(bitmap.Image, x, y, images);
    }

    private static (int, int) place(int x, int y, int width, int height, GraphicsAnchor anchor)
    {
        if ((anchor & GraphicsAnchor.Right) != 0)
            x -= width;
        else if ((anchor & GraphicsAnchor.HCenter) != 0)
            x -= width / 2;

        if ((anchor & GraphicsAnchor.Bottom) != 0)
            y -= height;
        else if ((anchor & GraphicsAnchor.VCenter) != 0)
            y -= height / 2;

        return (x, y);
    }
}
