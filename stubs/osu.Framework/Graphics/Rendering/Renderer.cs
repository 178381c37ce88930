// Stand-in for the engine's renderer: it only creates textures that know their size.
using osu.Framework.Graphics.Textures;

namespace osu.Framework.Graphics.Rendering;

public enum TextureFilteringMode
{
    Linear,
}

public interface IRenderer
{
    Texture CreateTexture(int width, int height, bool manualMipmaps = false, TextureFilteringMode filteringMode = TextureFilteringMode.Linear);
}

public class DummyRenderer : IRenderer
{
    public Texture CreateTexture(int width, int height, bool manualMipmaps = false, TextureFilteringMode filteringMode = TextureFilteringMode.Linear) =>
        new(width, height);
}
