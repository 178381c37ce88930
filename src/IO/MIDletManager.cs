using System.Net.Http;
using System.Threading.Tasks;
using MahoLator.Game.Models;
using MahoTrans.Loader;
using Newtonsoft.Json;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Logging;
using osu.Framework.Platform;

namespace MahoLator.Game.IO;

/// <summary>
/// The MIDlet library: one entry per MIDlet of each imported JAR, kept in midlets.json. The JARs
/// stay where the user has them; downloaded ones are kept in "downloads".
/// </summary>
public class MIDletManager : IDependencyInjectionCandidate
{
    private const string list_file = "midlets.json";

    [Resolved]
    private GameHost host { get; set; } = null!;

    public readonly BindableList<DatabasedMIDletInfo> MIDletsList = new();

    /// <summary>
    /// An unreadable list is logged and the library starts empty.
    /// </summary>
    public void LoadList()
    {
        MIDletsList.Clear();
        if (!host.Storage.Exists(list_file))
            return;

        try
        {
            using var reader = new StreamReader(host.Storage.GetStream(list_file, FileAccess.Read, FileMode.Open));
            MIDletsList.AddRange(JsonConvert.DeserializeObject<DatabasedMIDletInfo[]>(reader.ReadToEnd()) ?? []);
        }
        catch (Exception e)
        {
            Logger.Error(e, "MIDlets list could not be read");
        }
    }

    public void SaveList()
    {
        using var writer = new StreamWriter(host.Storage.GetStream(list_file, FileAccess.Write, FileMode.Create));
        writer.Write(JsonConvert.SerializeObject(MIDletsList.ToArray(), Formatting.Indented));
    }

    /// <summary>
    /// Adds one entry per MIDlet-n attribute of the manifest. A package already known by its SHA1
    /// only gets its path updated, and its entries are returned with false.
    /// </summary>
    /// <exception cref="ArgumentException">The manifest declares no usable MIDlet.</exception>
    public (IReadOnlyList<DatabasedMIDletInfo> setups, bool isFirstlyInstalled) Import(ClassLoader preverifier, string path)
    {
        path = Path.GetFullPath(path);
        var jar = preverifier.ReadJarFile(File.OpenRead(path), false);

        var known = MIDletsList.Where(x => x.JarSHA1 == jar.PackageSHA1).ToList();
        if (known.Count != 0)
        {
            foreach (var midlet in known)
                midlet.JarPath = path;
            SaveList();
            return (known, false);
        }

        var manifest = jar.Manifest;
        var setups = new List<DatabasedMIDletInfo>();
        for (int i = 1; manifest.TryGetValue($"MIDlet-{i}", out var entry); i++)
        {
            // "Name, icon, class"; the icon may be empty.
            var parts = entry.Split(',').Select(x => x.Trim()).ToArray();
            if (parts.Length != 3 || parts[2].Length == 0)
                throw new ArgumentException($"MIDlet-{i} attribute in the manifest is malformed.");
            if (jar.Classes.All(x => x.Name != parts[2].Replace('.', '/')))
                throw new ArgumentException($"MIDlet class {parts[2]} is not in the JAR package.");

            var midlet = new DatabasedMIDletInfo
            {
                JarSHA1 = jar.PackageSHA1,
                JarPath = path,
                Vendor = manifest.GetValueOrDefault("MIDlet-Vendor", string.Empty),
                Version = manifest.GetValueOrDefault("MIDlet-Version", string.Empty),
                MIDletName = parts[0].Length != 0 ? parts[0] : manifest.GetValueOrDefault("MIDlet-Name", string.Empty),
                MIDletClass = parts[2],
            };
            midlet.DisplayableName.Value = midlet.MIDletName;
            midlet.IconName = saveIcon(jar, parts[1].Length != 0 ? parts[1] : manifest.GetValueOrDefault("MIDlet-Icon"), $"{jar.PackageSHA1}_{i}");
            // The data folder exists from the start, so a later hash change always has one to move.
            midlet.GetDirectory(host);
            setups.Add(midlet);
        }

        if (setups.Count == 0)
            throw new ArgumentException("This JAR package declares no MIDlets.");

        MIDletsList.AddRange(setups);
        SaveList();
        return (setups, true);
    }

    /// <summary>
    /// Copies the icon out of the package into local storage; null when it is missing.
    /// </summary>
    private string? saveIcon(JarPackage jar, string? iconPath, string name)
    {
        if (string.IsNullOrEmpty(iconPath) || !jar.Resources.TryGetValue(iconPath.TrimStart('/'), out var data))
            return null;

        name += Path.GetExtension(iconPath);
        using var stream = host.Storage.GetStorageForDirectory(LocalImagesStore.ICONS_FOLDER).GetStream(name, FileAccess.Write, FileMode.Create);
        stream.Write(data);
        return name;
    }

    /// <summary>
    /// Downloads a JAR into "downloads" off the update thread. Callbacks run on the download
    /// task; the total is 0 when the server does not tell it.
    /// </summary>
    public void DownloadMIDletAsync(string url, Action<string> onDownloaded, Action<Exception> onFailed, Action<long, long> onProgress)
    {
        Task.Run(async () =>
        {
            try
            {
                var name = Path.GetFileName(new Uri(url).LocalPath);
                var storage = host.Storage.GetStorageForDirectory("downloads");

                using var http = new HttpClient();
                using var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();
                long total = response.Content.Headers.ContentLength ?? 0;

                await using (var source = await response.Content.ReadAsStreamAsync())
                await using (var target = storage.GetStream(name, FileAccess.Write, FileMode.Create))
                {
                    var buffer = new byte[81920];
                    long received = 0;
                    int read;
                    while ((read = await source.ReadAsync(buffer)) > 0)
                    {
                        await target.WriteAsync(buffer.AsMemory(0, read));
                        received += read;
                        onProgress(received, total);
                    }
                }

                onDownloaded(storage.GetFullPath(name));
            }
            catch (Exception e)
            {
                Logger.Error(e, "JAR download failed", LoggingTarget.Network);
                onFailed(e);
            }
        });
    }
}
