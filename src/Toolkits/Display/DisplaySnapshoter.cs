/*
 * Saves and reloads the DisplayManager's screens as a zip archive of JSON entries. Take writes
 * index.json with the current screen id, the shown flag, the display size and each screen's type
 * and Java model index. It then writes one {id}.json per screen holding the serialized model; for
 * screens 3 and 5 with 5 current, the archive holds index.json, 3.json and 5.json, and
 * CurrentScreen is 5. Restore rebuilds every model through CreateFrom, fills it from its entry and
 * shows the stored current screen without queuing events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using MahoLator.Game.Graphics.Lcdui.Screens;
using MahoLator.Game.Ui.Runner.Snapshots;
using MahoTrans.Abstractions;
using MahoTrans.Handles;
using MahoTrans.Runtime;
using MahoTrans.Utils;
using Newtonsoft.Json;

namespace MahoLator.Game.Toolkits.Display;

public class DisplaySnapshot()
{
    public int CurrentScreen;
    public bool Shown;

    public int Width;
    public int Height;

    public Dictionary<int, DisplayableIndex> Screens = null!;
}

public static class DisplaySnapshoter
{
    public static void Take(this DisplayManager manager, Stream s)
    {
        var snapshot = new DisplaySnapshot
        {
            CurrentScreen = manager.Current?.Id ?? -1,
            Shown = manager.IsDisplayShown,

            Width = manager.Size.Value.X,
            Height = manager.Size.Value.Y,

            Screens = [],
        };

        var screensRaw = new Dictionary<int, string>();
        foreach (var (id, model) in manager.Screens)
        {
            snapshot.Screens.Add(id, new DisplayableIndex { Type = model.Type, Model = model.JavaModel.Index });
            screensRaw.Add(id, JsonConvert.SerializeObject(model));
        }

        // leaveOpen is true, so the caller's stream stays usable after the archive is finished.
        using var zip = new ZipArchive(s, ZipArchiveMode.Create, true, Encoding.UTF8);

        zip.AddTextEntry("index.json", JsonConvert.SerializeObject(snapshot));

        foreach (var (id, t) in screensRaw)
        {
            zip.AddTextEntry($"{id}.json", t);
        }
    }

    public static void Restore(this DisplayManager toolkit, Stream data)
    {
        using var zip = new ZipArchive(data, ZipArchiveMode.Read, false, Encoding.UTF8);
        var snapshot = JsonConvert.DeserializeObject<DisplaySnapshot>(zip.ReadTextEntry("index.json"))!;

        var size = toolkit.Size.Value;
        // Restoring requires the exact saved width and height; a 240x320 snapshot on a 320x240
        // screen throws before any screen is touched.
        if (size != new osu.Framework.Graphics.Primitives.Vector2I(snapshot.Width, snapshot.Height))
        {
            throw new InvalidOperationException($"Screen is {size.X}x{size.Y}. It must be {snapshot.Width}x{snapshot.Height} to load this snapshot. Restore the size.");
        }

        // Existing models are dropped without Dispose, and the archive's ids are reused as keys,
        // so handles carrying those ids resolve to the rebuilt models.
        toolkit.Screens.Clear();
        foreach (var (id, model) in snapshot.Screens)
        {
            var newModel = toolkit.CreateFrom(model.Model, model.Type);
            JsonConvert.PopulateObject(zip.ReadTextEntry($"{id}.json"), newModel);
            toolkit.Screens.Add(id, newModel);
        }

        // The -1 written by Take means that no screen was current.
        toolkit.RestoreCurrent(snapshot.CurrentScreen >= 0 ? new DisplayableHandle(snapshot.CurrentScreen) : null);
    }

    public static void Restore(this DisplayManager toolkit, ISnapshotDataProvider data)
    {
        using var s = data.ReadStream(SnapshotStream.Display);

        toolkit.Restore(s);
    }
}
