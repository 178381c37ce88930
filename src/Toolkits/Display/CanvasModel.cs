using MahoLator.Game.Graphics.Lcdui;
using MahoLator.Game.Graphics.Lcdui.Screens;
using MahoLator.Game.Toolkits.Skia;
using MahoTrans.Abstractions;
using MahoTrans.Handles;
using MahoTrans.Runtime;
using Newtonsoft.Json;

namespace MahoLator.Game.Toolkits.Display;

/// <summary>
/// A canvas owns a back buffer of the whole display's size in the image toolkit. Out of fullscreen
/// the soft keys bar covers its bottom, so the Java side sees a shorter canvas.
/// </summary>
public class CanvasModel : DisplayableModelBase
{
    private DrawableCanvas? drawable;

    [JsonProperty] private bool fullscreen;

    /// <summary>
    /// Handles of the back buffer and of its graphics context, 0 until the first paint.
    /// </summary>
    [JsonProperty] public int Buffer;
    [JsonProperty] public int Graphics;

    public CanvasModel(Reference javaModel, SkiaImageToolkit images) : base(javaModel, images) { }

    public override DrawableDisplayable GetOrCreateDrawable(JvmState jvmState)
    {
        if (drawable != null)
            return drawable;

        drawable = new DrawableCanvas(JavaModel);
        drawable.Fullscreen.Value = fullscreen;

        return drawable;
    }

    public override DisplayableType Type => DisplayableType.Canvas;

    public override int Width => FullscreenSize.Value.X;
    public override int Height => FullscreenSize.Value.Y - (fullscreen ? 0 : Images.SoftKeysPanelHeight);

    public override bool Fullscreen
    {
        set
        {
            fullscreen = value;
            if (drawable != null)
                drawable.Fullscreen.Value = value;
        }
    }

    public override void TryRefresh()
    {
    }

    /// <summary>
    /// Returns the same context while the display keeps its size; a resize makes a new buffer.
    /// </summary>
    public override GraphicsHandle? TryGetGraphics()
    {
        var size = FullscreenSize.Value;
        if (Buffer != 0 && Images.Images.TryGetValue(Buffer, out var image) && image.Width == size.X && image.Height == size.Y
            && Images.Graphicses.ContainsKey(Graphics))
            return new GraphicsHandle(Graphics);

        releaseBuffer();
        var buffer = Images.CreateBuffer(size.X, size.Y);
        Buffer = buffer.Id;
        Graphics = Images.GetGraphics(buffer).Id;
        return new GraphicsHandle(Graphics);
    }

    /// <summary>
    /// Sends a copy of the whole back buffer to the screen, also for a partial flush.
    /// </summary>
    public override void TryFlush()
    {
        if (drawable != null && Images.Images.TryGetValue(Buffer, out var image))
            drawable.FlushFrame(image.GetBuffer());
    }

    public override void TryFlush(int x, int y, int w, int h) => TryFlush();

    public override void Dispose() => releaseBuffer();

    private void releaseBuffer()
    {
        if (Buffer != 0)
            Images.ReleaseImage(new ImageHandle(Buffer));
        Buffer = Graphics = 0;
    }
}
