using MahoLator.Game.Models;
using MahoTrans.Utils;
using osu.Framework.Platform;

namespace MahoLator.Game.IO;

/// <summary>
/// Where a MIDlet's data lives. Per-JAR data sits under midlets/&lt;JarSHA1&gt;, which is moved when the
/// hash changes; the record stores sit under rms/&lt;vendor&gt;/&lt;name&gt; (both BASE64), so they
/// outlive the JAR.
/// </summary>
public static class StorageStructure
{
    public static Storage GetMIDletFolder(MIDletInfo midlet, GameHost host)
        => host.Storage.GetStorageForDirectory($"midlets/{midlet.JarSHA1}");

    public static Storage GetRmsFolder(MIDletInfo midlet, GameHost host)
        => host.Storage.GetStorageForDirectory($"rms/{midlet.Vendor.AsBase64()}/{midlet.MIDletName.AsBase64()}");

    public static Storage GetScreenshotsFolder(MIDletInfo midlet, GameHost host)
        => GetMIDletFolder(midlet, host).GetStorageForDirectory("screenshots");

    public static Storage GetSnapshotsFolder(MIDletInfo midlet, GameHost host)
        => GetMIDletFolder(midlet, host).GetStorageForDirectory("snapshots");
}
