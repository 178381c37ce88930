/*
 * Gives a smaller version of the header-button hints, with four labels tilted 45 degrees and one
 * triangle arrow above each. It has no connecting lines. It shares the size, top-right anchoring,
 * padding and arrow x positions of the larger hint overlay, so each label still points at the same
 * button.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Ui.Menu;

public partial class RightTipsCompact : CompositeDrawable
{
    public RightTipsCompact()
    {
        Anchor = Anchor.TopRight;
        Origin = Anchor.TopRight;
        Size = new Vector2(500, 180);
        // As in the larger overlay, the negative top padding shifts all content up by 20 units.
        Padding = new MarginPadding
        {
            Top = -20,
        };

        InternalChildren =
        [
            new SpriteText
            {
                // No Anchor is set, so X is measured from the left edge like the arrows. With a
                // centre-right origin, each label's right end sits at (arrow x, 20) and the text
                // rotates about that end.
                Text = "Report issue to devs",
                Origin = Anchor.CentreRight,
                Y = 20,
                X = 295,
                Rotation = -45
            },

            new SpriteText
            {
                Text = "Check staff & links",
                Origin = Anchor.CentreRight,
                Y = 20,
                X = 355,
                Rotation = -45

            },

            new SpriteText
            {
                Text = "Change behaviour",
                Origin = Anchor.CentreRight,
                Y = 20,
                X = 415,
                Rotation = -45

            },

            new SpriteText
            {
                Text = "View/edit hotkeys",
                Origin = Anchor.CentreRight,
                Y = 20,
                X = 475,
                Rotation = -45

            },

            createArrow(295),
            createArrow(355),
            createArrow(415),
            createArrow(475),
        ];
    }

    /// <summary>
    /// The arrows are placed the same way as in the larger overlay, with each tip centred on its x
    /// at the top edge, directly above its rotated label's end.
    /// </summary>
    private static Drawable createArrow(int x)
    {
        return new EquilateralTriangle
        {
            Anchor = Anchor.TopLeft,
            Origin = Anchor.TopCentre,
            Y = 0,
            X = x,
            Width = 10
        };
    }
}
