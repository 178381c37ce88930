using osu.Framework.Graphics;
using osu.Framework.Graphics.UserInterface;

namespace MahoLator.Game.Graphics;

public partial class MLScrollContainer(Direction scrollDirection = Direction.Vertical)
    : MLScrollContainer<Drawable>(scrollDirection);
