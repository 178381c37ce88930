// Stand-in for the engine's Quad: four corners in some space.
using osuTK;

namespace osu.Framework.Graphics.Primitives;

public readonly struct Quad
{
    public readonly Vector2 TopLeft, TopRight, BottomLeft, BottomRight;

    public Quad(Vector2 topLeft, Vector2 topRight, Vector2 bottomLeft, Vector2 bottomRight)
    {
        TopLeft = topLeft;
        TopRight = topRight;
        BottomLeft = bottomLeft;
        BottomRight = bottomRight;
    }

    public Vector2 Centre => (TopLeft + TopRight + BottomLeft + BottomRight) / 4;
}
