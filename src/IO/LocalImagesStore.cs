using MahoLator.Game.Models;
using MahoLator.Game.Ui.Runner.Snapshots;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Textures;
using osu.Framework.Platform;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace MahoLator.Game.IO;

/// <summary>
/// Images kept in local storage: wallpapers, MIDlet icons copied out of their JARs at import, and
/// snapshot previews. A missing or broken file gives no texture.
/// </summary>
public class LocalImagesStore(GameHost host)
{
    public const string ICONS_FOLDER = "icons";

    public Texture? GetBackground(string fileName) => load(host.Storage.GetStorageForDirectory("wallpapers"), fileName);

    public Texture? GetMIDletIcon(MIDletInfo midlet) => load(host.Storage.GetStorageForDirectory(ICONS_FOLDER), midlet.IconName);

    public Texture? GetMIDletSnapshotIcon(MIDletInfo midlet, string snapshotName)
        => load(StorageStructure.GetSnapshotsFolder(midlet, host).GetStorageForDirectory(snapshotName), SnapshotStream.Screenshot.GetFileName());

    /// <summary>
    /// The raw icon file, for the window icon; null when the MIDlet has none.
    /// </summary>
    public Stream? GetMIDletStream(MIDletInfo midlet)
        => midlet.IconName == null ? null : host.Storage.GetStorageForDirectory(ICONS_FOLDER).OpenRead(midlet.IconName);

    private Texture? load(Storage storage, string? name)
    {
        if (name == null)
            return null;

        using var stream = storage.OpenRead(name);
        if (stream == null)
            return null;

        try
        {
            var image = Image.Load<Rgba32>(stream);
            var texture = host.Renderer.CreateTexture(image.Width, image.Height, false, TextureFilteringMode.Linear);
            texture.SetData(new TextureUpload(image));
            return texture;
        }
        catch (ImageFormatException)
        {
            return null;
        }
    }
}
