// Stand-in for osu!framework's Game: the root container that owns resources and textures.
using osu.Framework.Allocation;
using osu.Framework.Audio;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Textures;
using osu.Framework.IO.Stores;
using osu.Framework.Platform;

namespace osu.Framework;

public abstract class Game : Container
{
    public ResourceStore<byte[]> Resources { get; private set; } = null!;
    public TextureStore Textures { get; private set; } = null!;
    public AudioManager Audio { get; private set; } = null!;
    public GameHost Host { get; private set; } = null!;

    protected Game()
    {
        RelativeSizeAxes = Axes.Both;
    }

    /// <summary>Called by the host before the game loads.</summary>
    public virtual void SetHost(GameHost host) => Host = host;

    /// <summary>Fonts are not rendered; the call only keeps the caller's shape.</summary>
    public void AddFont(ResourceStore<byte[]> store, string? assetName = null)
    {
    }

    protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
    {
        var deps = new DependencyContainer(base.CreateChildDependencies(parent));
        Resources = new ResourceStore<byte[]>();
        deps.Cache(Resources);
        Textures = new TextureStore(Host.Renderer, Host.CreateTextureLoaderStore(Resources));
        deps.Cache(Textures);
        Audio = (AudioManager?)parent.Get(typeof(AudioManager)) ?? new AudioManager();
        deps.Cache(Audio);
        return deps;
    }
}
