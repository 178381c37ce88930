/*
 * Draws a fixed 500×180 overlay in the top-right corner that points four labels at header buttons.
 * Each label is joined by a smoothed line to a small triangle on the box's top edge. The labels
 * step down 40 units and right 60 units each, so their lines never cross. The same four arrow x
 * positions, 295 to 475, mark where the buttons are assumed to be.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Lines;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Utils;
using osuTK;

namespace MahoLator.Game.Ui.Menu;

public partial class RightTips : CompositeDrawable
{
    public RightTips()
    {
        Anchor = Anchor.TopRight;
        Origin = Anchor.TopRight;
        Size = new Vector2(500, 180);
        // A negative top padding extends the content area 20 units above the box, lifting the
        // labels, lines and arrows together.
        Padding = new MarginPadding
        {
            Top = -20,
        };

        InternalChildren =
        [
            new SpriteText
            {
                // X offsets are from the right edge, so the right ends of the labels land at 200,
                // 260, 320 and 380. Each createPath call below starts 5 units past one of these, a
                // little below the text's top.
                Text = "Report issue to devs",
                Origin = Anchor.TopRight,
                Anchor = Anchor.TopRight,
                Y = 40,
                X = -300
            },

            new SpriteText
            {
                Text = "Check staff & links",
                Origin = Anchor.TopRight,
                Anchor = Anchor.TopRight,
                Y = 80,
                X = -240
            },

            new SpriteText
            {
                Text = "Change behaviour",
                Origin = Anchor.TopRight,
                Anchor = Anchor.TopRight,
                Y = 120,
                X = -180
            },

            new SpriteText
            {
                Text = "View/edit hotkeys",
                Origin = Anchor.TopRight,
                Anchor = Anchor.TopRight,
                Y = 160,
                X = -120
            },

            createPath(205, 50, 295),
            createArrow(295),
            createPath(265, 90, 355),
            createArrow(355),
            createPath(325, 130, 415),
            createArrow(415),
            createPath(385, 170, 475),
            createArrow(475),
        ];
    }

    /// <summary>
    /// The triangle's top-centre origin puts its tip at (x, 0), centred over the given x so it
    /// lines up with its path's end.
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

    /// <summary>
    /// Traced for (205, 50, 295), the control points are (205,50), (285,50), (295,30) and (295,5).
    /// The line leaves the label horizontally, curves upward 10 units before the arrow column, and
    /// stops 5 units under the arrow. The float cast keeps the 3/5 bend height exact for any textY.
    /// </summary>
    private static SmoothPath createPath(int textX, int textY, int btnX)
    {
        var points = new[]
        {
            new Vector2(textX, textY),
            new Vector2(btnX - 10, textY),
            new Vector2(btnX, (float)textY * 3 / 5),
            new Vector2(btnX, 5),
        };

        // Auto-sizing is switched off so the path can instead fill the whole box, keeping its
        // vertices in the box's coordinates. The spline is flattened with degree 4 into line
        // segments.
        return new SmoothPath
        {
            AutoSizeAxes = Axes.None,
            RelativeSizeAxes = Axes.Both,
            PathRadius = 1.5f,
            Vertices = PathApproximator.BSplineToPiecewiseLinear(points, 4)
        };
    }
}
