/*
 * Checks the Skia image toolkit, the canvas model, the screenshot manager and the media toolkit
 * without a running app. canvas and canvasModel build a toolkit with the same fonts and a soft-key
 * height of 30. canvas draws straight into a buffer, while canvasModel goes through a model bound
 * to a screen size; pixels then reads a buffer's colours. mediaToolkit wires a media toolkit to a
 * JVM the way the loader does, optionally on a strict clock, so tests can move time by whole
 * bunches.
 */
using MahoLator.Game.Audio;
using MahoLator.Game.EventsV2;
using MahoLator.Game.Models;
using MahoLator.Game.Toolkits.Display;
using MahoLator.Game.Toolkits.Media;
using MahoLator.Game.Toolkits.Skia;
using MahoLator.Game.Toolkits.System;
using MahoLator.Game.Ui.Runner;
using MahoTrans;
using MahoTrans.Abstractions;
using MahoTrans.Handles;
using MahoTrans.Runtime;
using MahoTrans.Runtime.Config;
using MahoTrans.ToolkitImpls.Clocks;
using MahoTrans.ToolkitImpls.Rms;
using Newtonsoft.Json;
using osu.Framework.Audio;
using osu.Framework.Bindables;
using osu.Framework.Graphics.Primitives;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace MahoLator.Game.Tests;

public class ToolkitsTests
{
    private static (SkiaImageToolkit, ImageHandle, IGraphics) canvas(int w, int h)
    {
        var toolkit = new SkiaImageToolkit(new FontProperties(20, 16, 12, LcduiFont.System), 30);
        var image = toolkit.CreateBuffer(w, h);
        // Returns the toolkit, a mutable w by h buffer and the resolved graphics that draws into
        // that buffer.
        return (toolkit, image, toolkit.ResolveGraphics(toolkit.GetGraphics(image)));
    }

    private static (SkiaImageToolkit, CanvasModel) canvasModel(int w, int h)
    {
        var toolkit = new SkiaImageToolkit(new FontProperties(20, 16, 12, LcduiFont.System), 30);
        var model = new CanvasModel(Reference.Null, toolkit);
        // The model takes its size from the bound value, and TryGetGraphics later gives graphics
        // for a back buffer of that size.
        model.BindSize(new Bindable<Vector2I>(new Vector2I(w, h)));
        return (toolkit, model);
    }

    /// <summary>
    /// Wraps the buffer's bytes without copying, read as rows of Width RGBA pixels.
    /// </summary>
    private static Image<Rgba32> pixels(SkiaBuffer buffer) => Image.WrapMemory<Rgba32>(buffer.Data, buffer.Width, buffer.Height);

    [Fact]
    public void DrawingReachesFlushedBufferAndScreenshot()
    {
        var (toolkit, model) = canvasModel(240, 320);
        var g = toolkit.ResolveGraphics(model.TryGetGraphics()!.Value);
        g.DrawColor = 0xFFFF0000;
        // FillRect(10, 20, 30, 40) covers x from 10 to 39 and y from 20 to 59; the corner checks
        // below show (39,59) red and (40,60) still white.
        g.FillRect(10, 20, 30, 40);
        g.DrawColor = 0xFF0000FF;
        // Draws a blue line across row 100 that reaches the last column, 239.
        g.DrawLine(0, 100, 239, 100);

        // The buffer the canvas flushes to the screen.
        var buffer = toolkit.Images[model.Buffer].GetBuffer();
        using (var img = pixels(buffer))
        {
            Assert.Equal(new Rgba32(255, 0, 0), img[10, 20]);
            Assert.Equal(new Rgba32(255, 0, 0), img[39, 59]);
            Assert.Equal(new Rgba32(255, 255, 255), img[40, 60]);
            Assert.Equal(new Rgba32(0, 0, 255), img[239, 100]);
        }

        var screenshots = new ScreenshotManager();
        // Push stores the flushed buffer for the canvas target, and Take builds an image from it;
        // the image is saved as PNG and decoded again to check the signature, the size and a pixel
        // inside the red rectangle.
        screenshots.Push(buffer, FlushTarget.Canvas);
        using var shot = screenshots.Take(FlushTarget.Canvas)!;
        using var png = new MemoryStream();
        shot.SaveAsPng(png);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.ToArray()[..4]);
        png.Position = 0;
        using var decoded = Image.Load<Rgba32>(png);
        Assert.Equal((240, 320), (decoded.Width, decoded.Height));
        Assert.Equal(new Rgba32(255, 0, 0), decoded[15, 25]);
    }

    [Fact]
    public void SoftKeysShortenCanvasUntilFullscreen()
    {
        var (_, model) = canvasModel(240, 320);
        // At 240x320 the canvas loses 30 rows to the soft-key panel, the height given to the
        // toolkit, so it is 290 high until fullscreen.
        Assert.Equal(290, model.Height);
        model.Fullscreen = true;
        Assert.Equal(320, model.Height);
    }

    [Fact]
    public void ResizeMakesNewBackBuffer()
    {
        var toolkit = new SkiaImageToolkit(new FontProperties(20, 16, 12, LcduiFont.System), 30);
        var model = new CanvasModel(Reference.Null, toolkit);
        var size = new Bindable<Vector2I>(new Vector2I(100, 100));
        model.BindSize(size);

        // While the size stays the same, TryGetGraphics returns the same handle each time.
        var first = model.TryGetGraphics();
        Assert.Equal(first, model.TryGetGraphics());

        // After a resize, the next TryGetGraphics makes a 50x80 buffer, and exactly one image and
        // one graphics remain afterwards.
        size.Value = new Vector2I(50, 80);
        model.TryGetGraphics();
        var buffer = Assert.Single(toolkit.Images).Value;
        Assert.Equal((50, 80), (buffer.Width, buffer.Height));
        Assert.Single(toolkit.Graphicses);
    }

    [Fact]
    public void CanvasModelKeepsBufferAndModeThroughDisplaySnapshotJson()
    {
        var (toolkit, model) = canvasModel(240, 320);
        var graphics = model.TryGetGraphics();
        model.Fullscreen = true;
        model.Title = "Game";
        model.LastFullscreenSize = new Vector2I(240, 320);

        var restored = new CanvasModel(Reference.Null, toolkit);
        restored.BindSize(new Bindable<Vector2I>(new Vector2I(240, 320)));
        // Serializes the model and populates a fresh model on the same toolkit. The fresh model
        // must reach the same graphics, keep fullscreen (and so the full height of 320), the title
        // and the last fullscreen size, and must not add a second image.
        JsonConvert.PopulateObject(JsonConvert.SerializeObject(model), restored);

        Assert.Equal(graphics, restored.TryGetGraphics());
        Assert.Equal(320, restored.Height);
        Assert.Equal("Game", restored.Title);
        Assert.Equal(new Vector2I(240, 320), restored.LastFullscreenSize);
        Assert.Single(toolkit.Images);
    }

    [Fact]
    public void ClipLimitsDrawing()
    {
        var (toolkit, image, g) = canvas(20, 20);
        // The clip is 5 pixels wide, so column 4 is filled and column 5 keeps the white
        // background; with no colour set the fill is black.
        g.Clip = new GraphicsClip(0, 0, 5, 20);
        g.FillRect(0, 0, 20, 20);
        using var img = pixels(toolkit.Images[image.Id].GetBuffer());
        Assert.Equal(new Rgba32(0, 0, 0), img[4, 10]);
        Assert.Equal(new Rgba32(255, 255, 255), img[5, 10]);
    }

    [Fact]
    public void RegionRotatesClockwiseAndReadsBackAsArgb()
    {
        var (toolkit, image, g) = canvas(10, 10);
        // A 2x1 strip: red then green. Turned 90° clockwise it stands as red over green.
        var strip = toolkit.CreateBitmap([unchecked((int)0xFFFF0000), unchecked((int)0xFF00FF00)], 2, 1, false);
        // Draws the 2x1 strip rotated into a 1x2 area whose top left corner is at (3,3).
        g.DrawRegion(strip, 0, 0, 2, 1, SpriteTransform.Rot90, 3, 3, GraphicsAnchor.Top | GraphicsAnchor.Left);

        var argb = new int[2];
        // Reads a 1-wide, 2-high area at (3,3) with a scan length of 1, so argb holds the top
        // pixel first and the one below it second.
        toolkit.CopyRgb(image, argb, 0, 1, 3, 3, 1, 2);
        Assert.Equal([unchecked((int)0xFFFF0000), unchecked((int)0xFF00FF00)], argb);
    }

    [Fact]
    public void SnapshotRestoresImagesAndGraphicsState()
    {
        var (toolkit, image, g) = canvas(8, 8);
        g.DrawColor = 0xFF00FF00;
        g.FillRect(1, 1, 2, 2);
        g.Clip = new GraphicsClip(1, 2, 3, 4);
        var bitmap = toolkit.CreateBitmap([unchecked((int)0x800000FF)], 1, 1, true);

        var restored = new SkiaImageToolkit(new FontProperties(20, 16, 12, LcduiFont.System), 30);
        // Take serializes the toolkit's state and Restore reads it into a new toolkit. That
        // toolkit must keep the buffer bytes, each image's mutability, the bitmap's
        // half-transparent pixel, and the colour and clip of the one graphics.
        restored.Restore(new MemoryStream(toolkit.Take()));

        Assert.Equal(toolkit.Images[image.Id].GetBuffer().Data, restored.Images[image.Id].GetBuffer().Data);
        Assert.True(restored.IsMutable(image));
        Assert.False(restored.IsMutable(bitmap));
        var argb = new int[1];
        restored.CopyRgb(bitmap, argb, 0, 1, 0, 0, 1, 1);
        Assert.Equal(unchecked((int)0x800000FF), argb[0]);
        var graphics = restored.Graphicses.Single().Value;
        Assert.Equal((0xFF00FF00, 1, 2, 3, 4), (graphics.DrawColor, graphics.Clip.X, graphics.Clip.Y, graphics.Clip.Width, graphics.Clip.Height));
    }

    [Fact]
    public void TracksStopWhileJvmIsPaused()
    {
        var audio = new AudioManager();
        using var store = new MMAPIAudioStore(audio, audio.TrackMixer);
        var playing = store.Get(new byte[64], "audio/midi");
        var idle = store.Get(new byte[64], "audio/midi");
        playing.Start();

        // JvmRunning false stops the playing track, and true starts it again; the track that was
        // never started stays stopped.
        store.JvmRunning.Value = false;
        Assert.False(playing.IsRunning);
        store.JvmRunning.Value = true;
        Assert.True(playing.IsRunning);
        Assert.False(idle.IsRunning);
    }

    /// <summary>
    /// A media toolkit wired as LoaderScreen does; in strict mode its clock gives 10 ms a bunch.
    /// </summary>
    private static (JvmState, BassMediaToolkit) mediaToolkit(bool strict)
    {
        var audio = new AudioManager();
        // A strict clock giving 10 ms a bunch; the same clock also drives the JVM, while the media
        // toolkit gets it only when strict is true.
        var clock = new StrictClock(10 * TimeSpan.TicksPerMillisecond, DateTime.UnixEpoch.Ticks);
        var media = new BassMediaToolkit(new MMAPIAudioStore(audio, audio.TrackMixer), strict ? clock : null!);
        // The JVM is built with only a system toolkit, the clock, an RMS and the media toolkit;
        // the other toolkits are null.
        var jvm = new JvmState(new ToolkitCollection(new RealSystem(), clock, null!, null!, null!, new VirtualRms(), media), ExecutionManner.Interpreted);
        media.Jvm = jvm;
        media.Router = new EventRouterV2(null!);
        return (jvm, media);
    }

    [Fact]
    public void StrictMediaTimeKeepsThroughRepeatedStartAndStop()
    {
        var (jvm, media) = mediaToolkit(true);
        using var store = media.Store;
        var player = media.Create(new sbyte[64], "audio/midi", Reference.Null);
        media.Start(player);
        jvm.ExecuteBunch();
        media.Start(player);
        jvm.ExecuteBunch();
        // A second Start while already playing does not reset the time, and two bunches at 10 ms
        // each give 20,000 in media time.
        Assert.Equal(20_000, media.GetTime(player));

        media.Stop(player);
        media.Stop(player);
        jvm.ExecuteBunch();
        // Stopping twice and then running another bunch leaves the time at 20,000, so a stopped
        // player's time does not advance.
        Assert.Equal(20_000, media.GetTime(player));
    }

    [Fact]
    public void MediaSnapshotRestoreLeavesOnlyItsPlayers()
    {
        var (_, media) = mediaToolkit(false);
        using var store = media.Store;
        var kept = media.Create(new sbyte[64], "audio/midi", Reference.Null);
        using var snapshot = new MemoryStream();
        media.TakeSnapshot(snapshot);
        media.Create(new sbyte[64], "audio/midi", Reference.Null);

        snapshot.Position = 0;
        // Restoring drops the player created after the snapshot, leaving only the saved one's id.
        media.RestoreSnapshot(snapshot, false);
        Assert.Equal([kept.Id], media.Tracks.Keys);
    }

    [Fact]
    public void PlayerCreatedAfterRestoreInFreshSessionGetsNewId()
    {
        var (_, saved) = mediaToolkit(false);
        using var savedStore = saved.Store;
        saved.Create(new sbyte[64], "audio/midi", Reference.Null);
        saved.Create(new sbyte[64], "audio/midi", Reference.Null);
        using var snapshot = new MemoryStream();
        saved.TakeSnapshot(snapshot);

        var (_, fresh) = mediaToolkit(false);
        using var freshStore = fresh.Store;
        snapshot.Position = 0;
        fresh.RestoreSnapshot(snapshot, false);
        var created = fresh.Create(new sbyte[64], "audio/midi", Reference.Null);
        // After two players are restored into a fresh session, the next id continues past theirs,
        // so the new player is 3 and there are three tracks in all.
        Assert.Equal(3, created.Id);
        Assert.Equal(3, fresh.Tracks.Count);
    }
}
