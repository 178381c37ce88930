using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Textures;
using osu.Framework.IO.Stores;
using osu.Framework.Logging;

namespace MahoLator.Game.IO;

/// <summary>
/// Textures fetched by URL. Loaded ones are kept; a failure is not remembered, so the next Get
/// tries the network again.
/// </summary>
public class RetryingLargeTextureStore(IRenderer renderer, IResourceStore<TextureUpload> store)
{
    private readonly Dictionary<string, Texture> loaded = new();

    public Texture? Get(string url)
    {
        lock (loaded)
        {
            if (loaded.TryGetValue(url, out var cached))
                return cached;

            try
            {
                var upload = store.Get(url);
                if (upload == null)
                    return null;

                var texture = renderer.CreateTexture(upload.Width, upload.Height, false, TextureFilteringMode.Linear);
                texture.SetData(upload);
                return loaded[url] = texture;
            }
            catch (Exception e)
            {
                Logger.Log($"Could not load {url}: {e.Message}", LoggingTarget.Network);
                return null;
            }
        }
    }
}
