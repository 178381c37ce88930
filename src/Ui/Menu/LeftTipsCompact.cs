/*
 * Compact form of the left tips for narrow widths: the same two labels, rotated 45 degrees and
 * placed at the arrowhead X positions 85 and 25, with triangle heads but no connecting paths.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Ui.Menu;

public partial class LeftTipsCompact : CompositeDrawable
{
    public LeftTipsCompact()
    {
        Anchor = Anchor.TopLeft;
        Origin = Anchor.TopLeft;
        Size = new Vector2(500, 180);
        Padding = new MarginPadding { Top = -20 };
        // Each label uses a CentreLeft origin at Y 20, so the rotated text runs diagonally down
        // and to the right from just below its arrowhead.
        InternalChildren = new Drawable[]
        {
            new SpriteText
            {
                Text = "Import a file",
                Origin = Anchor.CentreLeft,
                Y = 20,
                X = 85,
                Rotation = 45,
            },
            new SpriteText
            {
                Text = "Go back/exit",
                Origin = Anchor.CentreLeft,
                Y = 20,
                X = 25,
                Rotation = 45,
            },
            createArrow(85), createArrow(25),
        };
    }

    private static Drawable createArrow(int x) => new EquilateralTriangle
    {
        Anchor = Anchor.TopLeft,
        Origin = Anchor.TopCentre,
        Y = 0,
        X = x,
        Width = 10,
    };
}
