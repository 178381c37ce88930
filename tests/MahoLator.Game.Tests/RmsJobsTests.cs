/*
 * Seeds a record store on disk, then drives the RMS explorer with AppHarness console commands. One
 * test browses the store's slots and then deletes all its data. The other exports the store as an
 * MLRS snapshot and as a decoded zip, then reads both back from the exports folder. Both tests
 * share the seeding helper and reach the store by the same path: Global settings, Open records
 * explorer, vendor, MIDlet.
 */
using System.IO.Compression;
using MahoLator.Game.Toolkits.Rms;
using MahoTrans.ToolkitImpls.Rms;
using MahoTrans.Utils;
using Xunit;

namespace MahoLator.Game.Tests;

public class RmsJobsTests
{
    /// <summary>Two records in store "scores" of MIDlet Game by Acme, the first one deleted.</summary>
    private static AppHarness withRecords()
    {
        var app = new AppHarness();
        // The store lives under rms/, with the vendor and MIDlet names each passed through
        // AsBase64; the deletion test checks that this same directory is gone.
        var rms = new StorageRms(app.Host.Storage.GetStorageForDirectory($"rms/{"Acme".AsBase64()}/{"Game".AsBase64()}"));
        rms.OpenStore("scores", true);
        rms.AddRecord("scores", [1, 2, 3]);
        rms.AddRecord("scores", [4]);
        // Deleting record 1 leaves its slot empty, so the explorer lists slot #1 as deleted and
        // slot #2 as holding one byte.
        rms.DeleteRecord("scores", 1);
        return app;
    }

    [Fact]
    public void StoresAreBrowsedThenDeleted()
    {
        using var app = withRecords();
        string view = app.Run("click Global settings", "wait 300", "click Open records explorer", "wait 300", "click Acme", "wait 300", "click Game", "wait 300");
        Assert.Contains("RMS explorer (Acme - Game)", view);
        Assert.Contains("BelleSection: scores", view);
        Assert.Contains("BASE64: c2NvcmVz", view);
        Assert.Contains("Slot #1: deleted", view);
        Assert.Contains("Slot #2: 1 bytes", view);

        Assert.Contains("Delete all records?", app.Run("click Delete all data", "wait 300"));
        string after = app.Run("click Delete", "wait 600");

        Assert.Contains("screen: RmsMIDletsScreen", after);
        Assert.Contains("No MIDlets saved any data.", after);
        Assert.False(app.Host.Storage.ExistsDirectory($"rms/{"Acme".AsBase64()}/{"Game".AsBase64()}"));
    }

    [Fact]
    public void StoresAreExportedAsSnapshotAndDecodedZip()
    {
        using var app = withRecords();
        app.Run("click Global settings", "wait 300", "click Open records explorer", "wait 300", "click Acme", "wait 300", "click Game", "wait 300");
        Assert.Contains("As zip file (decode base64)", app.Run("click Export", "wait 300"));
        app.Run("click As MLRS file", "wait 300", "click Export", "wait 300", "click decode base64", "wait 300");

        string exports = app.Host.Storage.GetFullPath("exports");
        using (var s = File.OpenRead(Directory.GetFiles(exports, "Game_rms_*.mlrs").Single()))
            Assert.Equal([null, [4]], VirtualRmsUtils.Read(s).Storage["scores"]);
        using var zip = ZipFile.OpenRead(Directory.GetFiles(exports, "Game_rms_*.zip").Single());
        // Only the live record and next.txt are zipped; backslashes are turned into slashes before
        // comparing.
        Assert.Equal(["scores/2", "scores/next.txt"], zip.Entries.Select(e => e.FullName.Replace('\\', '/')).Order());
    }
}
