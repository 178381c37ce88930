// Stand-in for the engine's SpriteIcon and Sprite: drawables that hold an icon or a texture (nothing is drawn).
using osu.Framework.Graphics.Textures;

namespace osu.Framework.Graphics.Sprites;

public partial class SpriteIcon : Drawable
{
    public IconUsage Icon { get; set; }
}

public partial class Sprite : Drawable
{
    public Texture Texture { get; set; }
}
