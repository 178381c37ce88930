/*
 * A cyan state icon whose description says the application was partially cross-compiled.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.Runner.Components;

public class CrossStateIcon : StateIcon
{
    public CrossStateIcon()
        : base(FontAwesome.Solid.Random, "Application was partially cross-compiled")
    {
        Colour = Colour4.Cyan;
    }
}
