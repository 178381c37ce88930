/*
 * Shows the record stores one MIDlet saved and offers deletion and three export formats. The
 * screen can be opened from a MIDletInfo or from the explorer's decoded vendor and MIDlet names.
 * Names are kept decoded and encoded with AsBase64 whenever a path is built, so each segment of
 * rms/<vendor>/<midlet>/<store> on disk is encoded. Loading lists each store and its slots through
 * StorageRms; any exception while listing replaces the content with an error message. Exports are
 * written into the exports directory, named with the MIDlet name and the current tick count, and
 * then shown externally.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Input;
using MahoLator.Game.Models;
using MahoLator.Game.Toolkits.Rms;
using MahoTrans.ToolkitImpls.Rms;
using MahoTrans.Utils;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osu.Framework.Screens;

namespace MahoLator.Game.Ui.Rms;

public partial class RmsViewScreen : ScreenWithHeader
{
    protected override string Title => $"RMS explorer ({vendor} - {midletName})";

    private readonly string vendor;
    private readonly string midletName;

    /// <summary>
    /// Both parts are encoded to match the directory names that the vendor and MIDlet lists decode
    /// for display.
    /// </summary>
    private string storagePath => $"rms/{vendor.AsBase64()}/{midletName.AsBase64()}";

    public RmsViewScreen(MIDletInfo midlet)
    {
        vendor = midlet.Vendor;
        midletName = midlet.MIDletName;
    }

    public RmsViewScreen(string vendor, string name)
    {
        midletName = name;
        this.vendor = vendor;
    }

    [Resolved]
    private IDialogContainer dialog { get; set; } = null!;

    [BackgroundDependencyLoader]
    private void load()
    {
        try
        {
            var store = new StorageRms(Host.Storage.GetStorageForDirectory(storagePath));

            var availableStores = store.ListStores();

            if (availableStores.Length == 0)
            {
                Content.Child = new EmptyState("There are no records", "MIDlet didn't save any data.");
                return;
            }

            FillFlowContainer childFlow;

            Content.Child = new MLScrollContainer
            {
                RelativeSizeAxes = Axes.Both,
                Child = childFlow = new FillFlowContainer { RelativeSizeAxes = Axes.X, AutoSizeAxes = Axes.Y }
            };

            foreach (string s in availableStores)
            {
                var section = new BelleSection
                {
                    Text = s,
                    Child = new SpriteText
                    {
                        Text = "BASE64: " + s.AsBase64()
                    }
                };

                // Slots are listed from 1 up to one below the next id, so a store whose next id is
                // 4 shows slots 1, 2 and 3; a slot whose record reads back as null is shown as
                // deleted.
                int nextId = store.GetNextId(s);

                for (int i = 1; i < nextId; i++)
                {
                    byte[]? record = store.GetRecord(s, i);
                    string size = record is null ? "deleted" : $"{record.Length} bytes";
                    section.Add(new SpriteText { Text = $"Slot #{i}: {size}" });
                }

                section.Add(new BelleButton
                {
                    Text = "Go to file manager",
                    RelativeSizeAxes = Axes.X,
                    Height = 40,
                    Action = () => Host.Storage.GetStorageForDirectory($"{storagePath}/{s.AsBase64()}").PresentExternally()
                });

                childFlow.Add(section);
            }

            // Export and delete buttons are added only after stores were listed; an empty or
            // failed load leaves the header without them.
            Header.Add(new BelleAppBarButton { Text = "Export", Icon = FontAwesome.Solid.Upload, Action = export });

            Header.Add(
                new BelleAppBarButtonWithBind<GlobalAction>(GlobalAction.DeleteFocused)
                {
                    Text = "Delete all data",
                    Icon = FontAwesome.Solid.TrashAlt,
                    Action = deleteAllStores
                });
        }
        catch (Exception e)
        {
            Content.Child = new EmptyState("Failed to list stores", e.Message);
        }
    }

    private void deleteAllStores()
    {
        dialog.PushYesNo("Delete all records?", "Detached record stores in replays and snapshots will be unaffected.",
            () =>
            {
                // Removes the whole MIDlet directory under its vendor, not just the listed stores;
                // clearing the header afterwards takes away export and delete for the removed
                // data.
                Host.Storage.GetStorageForDirectory($"rms/{vendor.AsBase64()}")
                    .DeleteDirectory(midletName.AsBase64());
                Content.Child = new EmptyState("There are no records", "MIDlet didn't save any data.");
                Header.Clear();
                
                // After 200 ms the screen exits, but only while it is still the current screen;
                // the MIDlet list it returns to then refreshes and drops this MIDlet.
                Scheduler.AddDelayed(() =>
                {
                    if (this.IsCurrentScreen())
                        this.Exit();
                }, 200);
            }, "Delete", "Cancel");
    }

    private void export()
    {
        dialog.Push(
            "Choose a way to export the data",
            new MLMenuItem("As MLRS file", exportSnap), new MLMenuItem("As zip file (1:1)", exportAsIs),
            new MLMenuItem("As zip file (decode base64)", exportRenamed));
    }

    private void exportSnap()
    {
        // Takes one snapshot of all stores through StorageRms and serialises it with
        // VirtualRmsUtils into a single MLRS file.
        var store = new StorageRms(Host.Storage.GetStorageForDirectory(storagePath)).TakeSnapshot();

        string fileName = $"{midletName}_rms_{DateTime.Now.Ticks}.mlrs";
        // The stream is disposed before the file is presented, so the written file is complete
        // when shown.
        using (var stream = Host.Storage.GetStorageForDirectory(@"exports").GetStream(fileName, FileAccess.Write, FileMode.Create))
            VirtualRmsUtils.Write(store, stream);

        Host.Storage.GetStorageForDirectory(@"exports").PresentFileExternally(fileName);
    }

    private void exportAsIs()
    {
        // Zips the MIDlet directory as it is on disk, so store folders keep their encoded names
        // and every file in them is included.
        string dir = Host.Storage.GetStorageForDirectory(storagePath).GetFullPath(@"", false);

        var storage = Host.Storage.GetStorageForDirectory(@"exports");
        string file = storage.GetFullPath($"{midletName}_rms_{DateTime.Now.Ticks}.zip", false);

        // CreateFromDirectory throws if the target zip already exists; the tick count in the file
        // name keeps names distinct between exports.
        System.IO.Compression.ZipFile.CreateFromDirectory(dir, file);
        // The file was created by full path rather than through a storage stream, so it is
        // presented through the host with that path.
        Host.PresentFileExternally(file);
    }

    private void exportRenamed()
    {
        string fileName = $"{midletName}_rms_{DateTime.Now.Ticks}.zip";
        var storage = Host.Storage.GetStorageForDirectory(storagePath);
        var exportStorage = Host.Storage.GetStorageForDirectory(@"exports");
        using Stream outStream = exportStorage.GetStream(fileName, FileAccess.Write, FileMode.Create);

        // The archive closes outStream when it is disposed, so the file is complete before it is
        // shown.
        using (var zipArchive = new ZipArchive(outStream, ZipArchiveMode.Create, false, Encoding.UTF8))
        {
            // Each subdirectory is one store, and its decoded name becomes the folder inside the
            // archive; a store decoded as "scores" would put its files under scores/.
            foreach (string dir in storage.GetDirectories(""))
            {
                string realDir = dir.DecodeBase64();

                var storeStorage = storage.GetStorageForDirectory(dir);

                foreach (string file in storeStorage.GetFiles(""))
                {
                    // readme.txt files are left out, so only the record files go into the archive.
                    if (file == "readme.txt")
                        continue;

                    using var inStream = storeStorage.GetStream(file, FileAccess.Read, FileMode.Open);
                    var entry = zipArchive.CreateEntry(Path.Combine(realDir, file), CompressionLevel.Optimal);
                    // Entries get Unix rights 666, read and write for owner, group and others.
                    entry.SetUnixRights("666");
                    using var entryStream = entry.Open();
                    inStream.CopyTo(entryStream);
                }
            }
        }

        // Runs only after the archive's using block has ended and written the archive out.
        exportStorage.PresentFileExternally(fileName);
    }
}
