/*
 * Saves and manages snapshots of a running MIDlet, each one a folder in the MIDlet's snapshot
 * storage. TakeSnapshot refuses while an input tracker is active or the MIDlet is paused.
 * Otherwise it halts the VM if it is running, writes the VM, image, display, media, record store,
 * callback, optional timeline, info and screenshot streams to an ISnapshotDataProvider, and then
 * resumes the VM. TakeSnapshotToStorage wraps this with a new folder named from the current time,
 * and the other methods list, rename, delete and open these folders. TakeSnapshot and GetSnapshots
 * lock the same instance, so a listing never runs during a capture.
 */
using System;
using System.IO;
using System.Linq;
using MahoLator.Game.EventsV2;
using MahoLator.Game.Graphics;
using MahoLator.Game.IO;
using MahoLator.Game.Models;
using MahoLator.Game.Toolkits.Display;
using MahoLator.Game.Toolkits.Media;
using MahoLator.Game.Toolkits.Skia;
using MahoLator.Game.Ui.Runner.Snapshots;
using MahoLator.Game.Utils;
using MahoTrans;
using MahoTrans.ToolkitImpls.Rms;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Platform;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace MahoLator.Game.Ui.Runner;

public partial class SnapshotManager
{
    [Resolved]
    private JvmWrapper jvm { get; set; } = null!;
    [Resolved]
    private ToolkitCollection toolkit { get; set; } = null!;
    [Resolved]
    private DisplayManager displayManager { get; set; } = null!;
    [Resolved]
    private RuntimeMIDletInfo midlet { get; set; } = null!;
    [Resolved(CanBeNull = true)]
    private IToastsContainer? toasts { get; set; }
    [Resolved]
    private GameHost host { get; set; } = null!;
    [Resolved]
    private ScreenshotManager screenshotManager { get; set; } = null!;
    [Resolved]
    private EventRouterV2 router { get; set; } = null!;
    [Resolved]
    private IBindable<Vector2I> displaySize { get; set; } = null!;

    public readonly Bindable<TimelineLoadBehaviour> LoadWithTimelineByDefault = new(TimelineLoadBehaviour.NoTimeline);

    private Storage storage => StorageStructure.GetSnapshotsFolder(midlet, host);

    public bool TakeSnapshotToStorage()
    {
        // The short time text has ':' swapped for '.', so at 14:05 the base name is "Unnamed at
        // 14.05". That name is passed to GetNextBestName together with the existing folder names.
        var nameReal = $"Unnamed at {DateTime.Now.ToShortTimeString()}".Replace(':', '.');
        var name = NamingUtils.GetNextBestName(storage.GetDirectories(string.Empty), nameReal);

        // Characters the file system rejects are replaced with '_' before the folder is created.
        foreach (var c in Path.GetInvalidFileNameChars())
            name = name.Replace(c, '_');
        // A refused snapshot must not leave its empty folder in the list.
        if (TakeSnapshot(new StorageSnapshot(storage.GetStorageForDirectory(name))))
            return true;
        storage.DeleteDirectory(name);
        return false;
    }

    /// <summary>
    /// Returns false with nothing written when a tracker is active or the MIDlet is paused, and
    /// returns true once every stream is written. An exception from a writer propagates after the
    /// VM has been resumed.
    /// </summary>
    public bool TakeSnapshot(ISnapshotDataProvider data)
    {
        lock (this)
        {
            if (router.AnyTrackerActive)
            {
                toasts?.Push(ToastType.Info, "Some kind of tracker is in active state. Release all keys and touches before taking a snapshot.");
                return false;
            }

            if (!router.MIDletActive.Value)
            {
                toasts?.Push(ToastType.Info, "Unpause MIDlet before taking a snapshot.");
                return false;
            }

            bool jvmRunning = jvm.JvmRunning.Value;
            // The VM is halted so every stream below captures one consistent moment; it is resumed
            // only if it was running before, also when a write throws.
            if (jvmRunning)
                jvm.StopBlocking();
            try
            {
                using (var stream = data.WriteStream(SnapshotStream.Jvm))
                    jvm.Jvm.Snapshot(stream);
                // Image state comes back as bytes and goes through WriteData; the other parts
                // write straight into a stream that is closed before the next one opens.
                data.WriteData(SnapshotStream.Skia, SkiaSnapshoter.Take((SkiaImageToolkit)toolkit.Images));
                using (var stream = data.WriteStream(SnapshotStream.Display))
                    DisplaySnapshoter.Take(displayManager, stream);
                using (var stream = data.WriteStream(SnapshotStream.Media))
                    ((BassMediaToolkit)toolkit.Media).TakeSnapshot(stream);
                using (var stream = data.WriteStream(SnapshotStream.Records))
                    VirtualRmsUtils.Write((toolkit.RecordStore as VirtualRms) ?? ((toolkit.RecordStore as ISnapshotableRecordStore)?.TakeSnapshot() ?? throw new Exception("Unexpected RMS implementation")), stream);
                data.WriteData(SnapshotStream.Callbacks, router.CallbackQueue.TakeSnapshot());
                // The timeline is written only when the VM is not in interpreted mode, so
                // snapshots taken in interpreted mode have no Timeline stream.
                if (jvm.Jvm.ExecutionManner != MahoTrans.Runtime.Config.ExecutionManner.Interpreted)
                {
                    using var stream = data.WriteStream(SnapshotStream.Timeline);
                    router.TakeSnapshot(stream);
                }

                data.WriteData(SnapshotStream.Info, System.Text.Encoding.UTF8.GetBytes(midlet.Capture().ToString()));

                // The screenshot is optional: when no canvas is on screen, no Screenshot stream is
                // written.
                using (var img = takeScreenshot())
                {
                    if (img is not null)
                    {
                        using var stream = data.WriteStream(SnapshotStream.Screenshot);
                        img.SaveAsPng(stream);
                    }
                }
            }
            finally
            {
                if (jvmRunning)
                    jvm.RunUnmanaged();
            }
        }
        return true;
    }

    public void LoadSnapshotFromStorage(string name, bool loadEvents)
    {
        var folder = storage.GetStorageForDirectory(name);
        // A folder without a jvm.zip file is rejected before anything is loaded.
        if (!folder.GetFiles(string.Empty, "*").Contains("jvm.zip"))
            throw new FileNotFoundException();
        LoadSnapshot(new StorageSnapshot(folder), loadEvents);
    }

    public (string, DateTime)[] GetSnapshots()
    {
        lock (this)
        {
            // Pairs each folder name with its creation time and orders them newest first.
            return storage.GetDirectories(string.Empty).Select(x => (x, Directory.GetCreationTime(storage.GetFullPath(x)))).OrderByDescending(x => x.Item2).ToArray();
        }
    }

    public bool HasSavedSnapshots => storage.GetDirectories(string.Empty).Any();

    public void DeleteSnapshot(string name)
    {
        storage.DeleteDirectory(name);
    }

    public bool RenameSnapshot(string from, ref string to)
    {
        // Invalid characters become '_', so "a:b" is stored as "a_b"; the caller gets that name back.
        foreach (var c in Path.GetInvalidFileNameChars())
            to = to.Replace(c, '_');
        // Refuses when the cleaned name already exists, leaving both folders untouched.
        if (storage.GetDirectories(string.Empty).Contains(to))
            return false;
        Directory.Move(storage.GetFullPath(from), storage.GetFullPath(to));
        return true;
    }

    private Image<Rgba32>? takeScreenshot()
    {
        // Only Canvas and GameCanvas screens yield a thumbnail; any other displayable gives null.
        if (displayManager.CurrentType is not (MahoTrans.Abstractions.DisplayableType.Canvas or MahoTrans.Abstractions.DisplayableType.GameCanvas))
            return null;
        using var origShot = screenshotManager.Take(FlushTarget.Canvas);
        if (origShot is null)
            return null;
        // The clone outlives the original, which is disposed. Max mode keeps the aspect ratio
        // inside 128x128, so a 240x320 shot becomes 96x128. The caller disposes the result.
        var shot = origShot.Clone();
        shot.Mutate(x => x.Resize(new ResizeOptions
        {
            Mode = ResizeMode.Max,
            Position = AnchorPositionMode.Center,
            Size = new Size(128, 128),
        }));
        return shot;
    }
}
