/*
 * A 20-unit bottom-right corner marker with a diagonal arrow. It fades in to half opacity on hover
 * and fades out when the cursor leaves.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class WindowResizeHandle : CompositeDrawable
{
    public WindowResizeHandle()
    {
        Size = new Vector2(20);
        // AlwaysPresent keeps the handle receiving hover input while its alpha is 0.
        AlwaysPresent = true;
        Alpha = 0;
        Anchor = Anchor.BottomRight;
        Origin = Anchor.BottomRight;

        // A vertical arrow rotated by -45 degrees points along the top-left to bottom-right
        // diagonal.
        AddInternal(new SpriteIcon
        {
            Icon = FontAwesome.Solid.ArrowsAltV, Size = new Vector2(18),
            Anchor = Anchor.Centre, Origin = Anchor.Centre, Rotation = -45
        });
    }

    protected override bool OnHover(HoverEvent e)
    {
        this.FadeTo(0.5f, 200, Easing.OutQuint);

        return base.OnHover(e);
    }

    protected override void OnHoverLost(HoverLostEvent e)
    {
        // Fades out over 500 ms, slower than the 200 ms fade-in.
        this.FadeOut(500);
    }
}
