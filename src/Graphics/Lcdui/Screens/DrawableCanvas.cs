/*
 * Shows frames rendered into Skia buffers on screen. FlushFrame stores the newest buffer under a
 * lock, and each Update takes it, hands it to the screenshot manager and uploads its pixels into
 * the FrontBuffer texture drawn by a full-size sprite. The texture is sized from the display's
 * fullscreen size and is rebuilt whenever that size changes. Replaced textures wait in a cleanup
 * queue until the first upload into the new one, and a second lock keeps that swap apart from the
 * upload. Toggling Fullscreen hides or shows the screen menu.
 */
using System;
using System.Collections.Generic;
using MahoLator.Game.Graphics.Lcdui.Dispatchers;
using MahoLator.Game.Toolkits.Skia;
using MahoLator.Game.Ui.Runner;
using MahoTrans.Runtime;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.Textures;
using osu.Framework.Platform;

namespace MahoLator.Game.Graphics.Lcdui.Screens;

[Cached]
public class DrawableCanvas : DrawableDisplayable
{
    [Resolved]
    private IRenderer renderer { get; set; } = null!;

    [Resolved]
    private DrawableDisplay display { get; set; } = null!;

    [Resolved]
    private ScreenshotManager screenshotManager { get; set; } = null!;

    [Resolved]
    private GameHost host { get; set; } = null!;

    [Resolved]
    private RunnerScreen runnerScreen { get; set; } = null!;

    private readonly TouchEventsDispatcher touch = new TouchEventsDispatcher();
    private readonly Sprite canvas = new Sprite { RelativeSizeAxes = Axes.Both };
    private Container canvasArea = null!;

    public Texture FrontBuffer { get; private set; } = null!;
    private readonly Bindable<Vector2I> fullscreenSize = new Bindable<Vector2I>();
    public readonly BindableBool Fullscreen = new BindableBool();
    /// <summary>
    /// Latest frame not yet uploaded. A frame that a newer FlushFrame overwrites before the next
    /// Update is never shown.
    /// </summary>
    private SkiaBuffer? bufToFlush;
    private readonly object bufferLock = new object();
    private readonly object textureLock = new object();
    /// <summary>
    /// Textures replaced on resize, kept alive and on the sprite until the new FrontBuffer has
    /// received its first frame.
    /// </summary>
    private readonly List<Texture> cleanupQueue = new List<Texture>();

    public DrawableCanvas(Reference model) : base(model)
    {
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        fullscreenSize.BindTo(display.FullscreenSize);

        // The touch dispatcher is added after the sprite, so it sits on top of it in the same
        // full-size area.
        AddInternal(canvasArea = new Container
        {
            RelativeSizeAxes = Axes.Both,
            Children = new Drawable[]
            {
                canvas,
                touch,
            }
        });
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        // The handler is scheduled onto this drawable's update thread, and the true argument
        // applies the current value at once.
        Fullscreen.BindValueChanged(e => Schedule(updateFullscreenState, e), true);
        // Runs immediately, so FrontBuffer exists before the first Update reads its size.
        fullscreenSize.BindValueChanged(recreateFrontBuffer, true);
    }

    public void FlushFrame(SkiaBuffer image)
    {
        // Only a hand-off; the pixels are uploaded later, in Update.
        runnerScreen.NofifyFlush();
        lock (bufferLock)
        {
            bufToFlush = image;
        }
    }

    protected override void Update() => pushToFrontBuffer();

    private void pushToFrontBuffer()
    {
        // While the window is minimised the pending frame stays stored and is uploaded once the
        // window is restored, unless a newer one replaces it.
        if (host.Window is null || bufToFlush is null
            || host.Window.WindowState == osu.Framework.Platform.WindowState.Minimised)
            return;

        SkiaBuffer image;
        lock (bufferLock)
        {
            // Taking and clearing the buffer in one locked step means a FlushFrame that arrives
            // meanwhile is kept for the next Update rather than lost.
            image = bufToFlush;
            bufToFlush = null;
        }

        screenshotManager.Push(image, FlushTarget.Canvas);

        lock (textureLock)
        {
            // A frame whose size differs from the texture, for example a 240x320 image after the
            // texture was rebuilt at another size, is dropped, since it was already cleared from
            // bufToFlush.
            if (FrontBuffer.Width != image.Width || FrontBuffer.Height != image.Height)
                return;

            var upload = SixLabors.ImageSharp.Image.WrapMemory<SixLabors.ImageSharp.PixelFormats.Rgba32>(image.Data.AsMemory(), image.Width, image.Height);
            FrontBuffer.SetData(new TextureUpload(upload));

            // A non-empty queue means the texture was just recreated. The sprite switches over
            // only now that the texture holds real pixels, so the old image stays visible until
            // then.
            if (cleanupQueue.Count > 0)
            {
                canvas.Texture = FrontBuffer;
                foreach (var x in cleanupQueue)
                    x.Dispose();
                cleanupQueue.Clear();
            }
        }
    }

    private void updateFullscreenState(ValueChangedEvent<bool> e)
    {
        if (e.NewValue)
            ScreenMenu.Hide();
        else
            ScreenMenu.Show();
    }

    private void recreateFrontBuffer(ValueChangedEvent<Vector2I> e)
    {
        lock (textureLock)
        {
            if (FrontBuffer is not null)
                cleanupQueue.Add(FrontBuffer);
            FrontBuffer = renderer.CreateTexture(
                e.NewValue.X,
                e.NewValue.Y,
                true,
                filteringMode: TextureFilteringMode.Linear);
            FrontBuffer.BypassTextureUploadQueueing = true;
            // Assigns only on the first creation; later textures reach the sprite in
            // pushToFrontBuffer.
            canvas.Texture ??= FrontBuffer;
        }
    }
}
