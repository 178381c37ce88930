/*
 * Keeps the latest Skia buffer pushed for each flush target and turns the canvas one into PNG
 * screenshot files. Push stores a buffer per target, and Take wraps a stored buffer's pixels as an
 * image. TakeAndSave checks the current displayable type and shows a toast and returns false when
 * it can't capture. Otherwise it writes the canvas image into the MIDlet's screenshots folder.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.IO;
using MahoLator.Game.Models;
using MahoLator.Game.Toolkits.Display;
using MahoLator.Game.Toolkits.Skia;
using MahoTrans.Abstractions;
using osu.Framework.Allocation;
using osu.Framework.Platform;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using System.IO;
using System.Linq;
using System;

namespace MahoLator.Game.Ui.Runner;

public class ScreenshotManager : IDependencyInjectionCandidate
{
    /// <summary>
    /// Sized to the largest FlushTarget value plus one, so each target indexes it directly; a slot
    /// stays null until a buffer is pushed for it.
    /// </summary>
    private readonly SkiaBuffer?[] buffers = new SkiaBuffer?[Enum.GetValues<FlushTarget>().Select(x => (int)x).Max() + 1];

    [Resolved]
    private GameHost host { get; set; } = null!;

    [Resolved]
    private RuntimeMIDletInfo midlet { get; set; } = null!;

    [Resolved]
    private IToastsContainer toasts { get; set; } = null!;

    [Resolved]
    private DisplayManager displayManager { get; set; } = null!;

    /// <summary>
    /// Replaces any earlier buffer for the same target, so only the latest is kept.
    /// </summary>
    public void Push(SkiaBuffer buffer, FlushTarget target) => buffers[(int)target] = buffer;

    public bool TakeAndSave()
    {
        switch (displayManager.CurrentType)
        {
            default:
                toasts.Push(ToastType.Error, "Unsupported screen is active!");
                return false;
            case DisplayableType.Alert or DisplayableType.Form or DisplayableType.List or DisplayableType.TextBox:
                toasts.Push(ToastType.Warning, "Taking screenshots of LCDUI screens is not supported!");
                return false;
            // Only the two canvas types fall through to the capture below.
            case DisplayableType.Canvas or DisplayableType.FullscreenCanvas:
                break;
            case null:
                toasts.Push(ToastType.Error, "No screens are active!");
                return false;
        }

        using var img = Take(FlushTarget.Canvas);
        if (img == null)
        {
            return false;
        }

        var structure = StorageStructure.GetScreenshotsFolder(midlet, host);
        // Named by the current ticks; with CreateNew, the open fails rather than overwriting an
        // existing file.
        using var stream = structure.GetStream($"{DateTime.Now.Ticks}.png", FileAccess.Write, FileMode.CreateNew)!;
        img.SaveAsPng(stream);

        return true;
    }

    /// <summary>
    /// Returns null when nothing has been pushed for the target; otherwise the image wraps the
    /// buffer's memory without copying it.
    /// </summary>
    public Image<Rgba32>? Take(FlushTarget target)
    {
        var buffer = buffers[(int)target];
        if (buffer == null)
        {
            return null;
        }

        return Image.WrapMemory<Rgba32>(buffer.Data, buffer.Width, buffer.Height);
    }
}
