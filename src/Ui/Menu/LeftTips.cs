/*
 * Draws two labelled curved arrows in a 500×180 area, leading from the texts "Import a file" and
 * "Go back/exit" up to X positions 85 and 25 near the top. Each arrow is a smoothed path plus a
 * triangle head at the same X.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Lines;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Utils;
using osuTK;
using MahoLator.Game.Graphics;

namespace MahoLator.Game.Ui.Menu;

public partial class LeftTips : CompositeDrawable
{
    public LeftTips()
    {
        Anchor = Anchor.TopLeft;
        Origin = Anchor.TopLeft;
        Size = new Vector2(500, 180);
        // The negative top padding shifts the content up, so the arrowheads at Y 0 sit 20 units
        // above the component's top edge.
        Padding = new MarginPadding { Top = -20 };
        InternalChildren = new Drawable[]
        {
            new SpriteText { Text = "Import a file", Y = 40, X = 180 },
            new SpriteText { Text = "Go back/exit", Y = 80, X = 120 },
            createPath(175, 50, 85), createArrow(85),
            createPath(115, 90, 25), createArrow(25),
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

    private static SmoothPath createPath(int textX, int textY, int btnX)
    {
        // There are four control points: the text end, a point 10 right of the button X at text
        // height, a point at 3/5 of the text height, and Y 5 just under the head. For (175, 50,
        // 85) these are (175,50), (95,50), (85,30) and (85,5), and the degree-4 B-spline turns
        // them into segments.
        var vertices = new Vector2[]
        {
            new(textX, textY),
            new(btnX + 10, textY),
            new(btnX, textY * 3f / 5f),
            new(btnX, 5),
        };
        return new SmoothPath
        {
            AutoSizeAxes = Axes.None,
            RelativeSizeAxes = Axes.Both,
            PathRadius = 1.5f,
            Vertices = PathApproximator.BSplineToPiecewiseLinear(vertices, 4),
        };
    }
}
