using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.Runner.Components;

public class DebugBuildStateIcon : StateIcon
{
    public DebugBuildStateIcon()
        : base(FontAwesome.Solid.Code, "Non-optimized (debug) emulator build")
    {
        Colour = Colour4.OrangeRed;
        // In an optimized build, Expire(false) with no transforms removes this icon at once.
#if !DEBUG
        Expire(false);
#endif
    }
}
