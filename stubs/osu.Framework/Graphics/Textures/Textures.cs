// Stand-in for the engine's textures: sizes and uploaded pixels, decoded with ImageSharp; nothing is drawn.
using osu.Framework.Graphics.Rendering;
using osu.Framework.IO.Stores;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace osu.Framework.Graphics.Textures;

public class TextureUpload : IDisposable
{
    private readonly Image<Rgba32> image;

    public TextureUpload(Image<Rgba32> image) => this.image = image;

    public TextureUpload(Stream stream)
        : this(Image.Load<Rgba32>(stream))
    {
    }

    public int Width => image.Width;
    public int Height => image.Height;

    public void Dispose() => image.Dispose();
}

public class Texture : IDisposable
{
    public Texture(int width, int height)
    {
        Width = width;
        Height = height;
    }

    public int Width { get; }
    public int Height { get; }
    /// <summary>
    /// This flag is stored but never read in this stub, and SetData behaves the same either way. In
    /// the engine, setting it makes the upload go to the GPU right away instead of waiting in the
    /// upload queue.
    /// </summary>
    public bool BypassTextureUploadQueueing { get; set; }
    public bool IsDisposed { get; private set; }

    /// <summary>Takes the upload (and disposes it, as the engine does once it is on the GPU).</summary>
    public void SetData(TextureUpload upload)
    {
        ObjectDisposedException.ThrowIf(IsDisposed, this);
        upload.Dispose();
    }

    /// <summary>
    /// Dispose here only sets the flag, because this stub holds no native texture. The engine's
    /// Texture releases its GPU resource on dispose.
    /// </summary>
    public void Dispose() => IsDisposed = true;
}

/// <summary>Decodes image bytes from a byte store into uploads.</summary>
public class TextureLoaderStore(IResourceStore<byte[]> store) : IResourceStore<TextureUpload>
{
    public TextureUpload Get(string name)
    {
        using var stream = store.GetStream(name);
        if (stream == null) return null!;
        try
        {
            return new TextureUpload(stream);
        }
        catch (Exception e) when (e is UnknownImageFormatException or InvalidImageContentException)
        {
            return null!;
        }
    }

    public Stream GetStream(string name) => store.GetStream(name);
    public IEnumerable<string> GetAvailableResources() => store.GetAvailableResources();
    public void Dispose() => store.Dispose();
}

/// <summary>Textures by name, sized from the decoded image, cached; null when the image is missing.</summary>
public class TextureStore : IResourceStore<Texture>
{
    private readonly IRenderer renderer;
    private readonly ResourceStore<TextureUpload> uploads = new();
    private readonly Dictionary<string, Texture?> cache = new();

    public TextureStore(IRenderer renderer, IResourceStore<TextureUpload>? store = null)
    {
        this.renderer = renderer;
        if (store != null) uploads.AddStore(store);
    }

    public virtual Texture Get(string name)
    {
        lock (cache)
        {
            if (cache.TryGetValue(name, out var cached)) return cached!;
        }

        var upload = uploads.Get(name);
        Texture? texture = null;
        if (upload != null)
        {
            texture = renderer.CreateTexture(upload.Width, upload.Height);
            texture.SetData(upload);
        }

        lock (cache) cache[name] = texture;
        return texture!;
    }

    public Stream GetStream(string name) => uploads.GetStream(name);
    public IEnumerable<string> GetAvailableResources() => uploads.GetAvailableResources();
    public void Dispose() => uploads.Dispose();
}
