using System.IO.Compression;
using MahoLator.Game.Graphics;
using MahoLator.Game.Toolkits.Display;
using MahoLator.Game.Toolkits.Media;
using MahoLator.Game.Toolkits.Rms;
using MahoLator.Game.Toolkits.Skia;
using MahoLator.Game.Ui.Runner.Snapshots;
using MahoTrans.Runtime.Config;
using MahoTrans.ToolkitImpls.Rms;
using MahoTrans.Utils;
using Newtonsoft.Json;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Primitives;

namespace MahoLator.Game.Ui.Runner;

/// <summary>
/// Restore side: puts every stream written by TakeSnapshot back, in the order the parts depend on
/// each other (JVM heap, images, screens, media, records, callbacks, timeline).
/// </summary>
public partial class SnapshotManager : IDependencyInjectionCandidate
{
    public void LoadSnapshot(ISnapshotDataProvider data, bool loadEvents)
    {
        lock (this)
        {
            // Screen models keep the sizes they were saved with, so a snapshot of another size is
            // refused before anything is touched.
            using (var stream = data.ReadStream(SnapshotStream.Display))
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                var saved = JsonConvert.DeserializeObject<DisplaySnapshot>(zip.ReadTextEntry("index.json"))!;
                if (displaySize.Value != new Vector2I(saved.Width, saved.Height))
                {
                    toasts?.Push(ToastType.Warning, $"Screen is {displaySize.Value.X}x{displaySize.Value.Y}. It must be {saved.Width}x{saved.Height} to load this snapshot.");
                    return;
                }
            }

            bool jvmRunning = jvm.JvmRunning.Value;
            if (jvmRunning)
                jvm.StopBlocking();

            using (var stream = data.ReadStream(SnapshotStream.Jvm))
                jvm.Jvm.RestoreSnapshot(stream);
            ((SkiaImageToolkit)toolkit.Images).Restore(data);
            displayManager.Restore(data);
            using (var stream = data.ReadStream(SnapshotStream.Media))
                ((BassMediaToolkit)toolkit.Media).RestoreSnapshot(stream, midlet.StrictMode);
            using (var stream = data.ReadStream(SnapshotStream.Records))
                restoreRecords(VirtualRmsUtils.Read(stream));
            router.CallbackQueue.RestoreSnapshot(data.ReadData(SnapshotStream.Callbacks));
            // Only non-interpreted runs write a timeline (see TakeSnapshot).
            if (loadEvents && jvm.Jvm.ExecutionManner != ExecutionManner.Interpreted)
            {
                using var stream = data.ReadStream(SnapshotStream.Timeline);
                router.LoadSnapshot(stream);
            }

            router.SyncAfterLoad();
            // Threads and objects are new instances now; views holding old ones must drop them.
            jvm.InvalidateFlag.Value = !jvm.InvalidateFlag.Value;

            if (jvmRunning)
                jvm.RunUnmanaged();
        }
    }

    /// <summary>
    /// Replaces only the recorded input; the JVM goes on from where it is.
    /// </summary>
    public void LoadTimeline(string name)
    {
        lock (this)
        {
            // Snapshots of interpreted runs have no timeline to load.
            using var stream = new StorageSnapshot(storage.GetStorageForDirectory(name)).ReadStream(SnapshotStream.Timeline);
            if (stream == null)
                return;
            router.LoadSnapshot(stream);
            router.SyncAfterLoad();
        }
    }

    /// <summary>
    /// Stored records are rewritten on disk; a detached store gets the snapshot's stores in place.
    /// </summary>
    private void restoreRecords(VirtualRms snapshot)
    {
        switch (toolkit.RecordStore)
        {
            case StorageRms storageRms:
                storageRms.Apply(snapshot);
                break;

            case VirtualRms virtualRms:
                lock (virtualRms.Storage)
                {
                    virtualRms.Storage.Clear();
                    foreach (var (name, items) in snapshot.Storage)
                        virtualRms.Storage.Add(name, items);
                }

                break;

            default:
                throw new IOException("Unexpected RMS implementation");
        }
    }
}
