// Stand-in for the engine's resource stores: lookups by name over assemblies, other stores and the web.
using System.Reflection;
using osu.Framework.Extensions;

namespace osu.Framework.IO.Stores;

/// <summary>
/// Name lookups that give null when nothing matches; ResourceStore asks its stores in the order
/// they were added.
/// </summary>
public interface IResourceStore<T> : IDisposable
{
    T Get(string name);
    Task<T> GetAsync(string name, CancellationToken cancellationToken = default) => Task.Run(() => Get(name), cancellationToken);
    Stream GetStream(string name);
    IEnumerable<string> GetAvailableResources();
}

/// <summary>Asks its stores in order; the first non-null answer wins.</summary>
public class ResourceStore<T> : IResourceStore<T>
    where T : class
{
    private readonly List<IResourceStore<T>> stores = new();

    public ResourceStore(IResourceStore<T>? store = null)
    {
        if (store != null) AddStore(store);
    }

    public virtual void AddStore(IResourceStore<T> store)
    {
        lock (stores) stores.Add(store);
    }

    public virtual T Get(string name) => snapshot().Select(s => s.Get(name)).FirstOrDefault(r => r != null)!;
    public virtual Stream GetStream(string name) => snapshot().Select(s => s.GetStream(name)).FirstOrDefault(r => r != null)!;
    public virtual IEnumerable<string> GetAvailableResources() => snapshot().SelectMany(s => s.GetAvailableResources()).Distinct();

    private IResourceStore<T>[] snapshot()
    {
        lock (stores) return stores.ToArray();
    }

    public virtual void Dispose()
    {
        foreach (var s in snapshot()) s.Dispose();
    }
}

/// <summary>Embedded resources of an assembly; "Textures/a.png" matches a manifest name ending in ".Textures.a.png".</summary>
public class DllResourceStore(Assembly assembly) : IResourceStore<byte[]>
{
    private readonly string[] names = assembly.GetManifestResourceNames();

    public byte[] Get(string name)
    {
        using var stream = GetStream(name);
        return stream?.ReadAllBytesToArray()!;
    }

    public Stream GetStream(string name)
    {
        string dotted = name.Replace('/', '.').Replace('\\', '.');
        // Any manifest name ending in the dotted path matches here, so a resource under another
        // namespace with the same tail can be found. The framework's DllResourceStore instead
        // builds one full name, prefixed with the assembly's file name.
        string? found = names.FirstOrDefault(n => n == dotted || n.EndsWith("." + dotted, StringComparison.Ordinal));
        return found == null ? null! : assembly.GetManifestResourceStream(found)!;
    }

    public IEnumerable<string> GetAvailableResources() => names;

    public void Dispose()
    {
    }
}

/// <summary>Fetches http(s) URLs with a GET; anything else, or a failed request, gives null.</summary>
public class OnlineStore : IResourceStore<byte[]>
{
    private static readonly HttpClient client = new() { Timeout = TimeSpan.FromSeconds(30) };

    public byte[] Get(string url) => GetAsync(url).GetAwaiter().GetResult();

    public async Task<byte[]> GetAsync(string url, CancellationToken cancellationToken = default)
    {
        if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            return null!;

        try
        {
            return await client.GetByteArrayAsync(url, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or InvalidOperationException)
        {
            return null!;
        }
    }

    public Stream GetStream(string url)
    {
        var data = Get(url);
        return data == null ? null! : new MemoryStream(data);
    }

    public IEnumerable<string> GetAvailableResources() => [];

    public void Dispose()
    {
    }
}
