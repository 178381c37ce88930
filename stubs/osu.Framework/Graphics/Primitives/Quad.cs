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

    public Quad(float x, float y, float width, float height)
        : this(new Vector2(x, y), new Vector2(x + width, y), new Vector2(x, y + height), new Vector2(x + width, y + height)) { }

    public static Quad FromRectangle(RectangleF r) => new(r.X, r.Y, r.Width, r.Height);

    public Vector2 Centre => (TopLeft + TopRight + BottomLeft + BottomRight) / 4;
    public float Width => Vector2.Distance(TopLeft, TopRight);
    public float Height => Vector2.Distance(TopLeft, BottomLeft);

    public RectangleF AABBFloat
    {
        get
        {
            var min = Vector2.ComponentMin(Vector2.ComponentMin(TopLeft, TopRight), Vector2.ComponentMin(BottomLeft, BottomRight));
            var max = Vector2.ComponentMax(Vector2.ComponentMax(TopLeft, TopRight), Vector2.ComponentMax(BottomLeft, BottomRight));
            return new RectangleF(min.X, min.Y, max.X - min.X, max.Y - min.Y);
        }
    }

    /// <summary>Whether the point lies inside (corners taken as a convex polygon).</summary>
    public bool Contains(Vector2 p)
    {
        static float cross(Vector2 a, Vector2 b, Vector2 p) => (b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X);
        float c1 = cross(TopLeft, TopRight, p), c2 = cross(TopRight, BottomRight, p);
        float c3 = cross(BottomRight, BottomLeft, p), c4 = cross(BottomLeft, TopLeft, p);
        return (c1 >= 0 && c2 >= 0 && c3 >= 0 && c4 >= 0) || (c1 <= 0 && c2 <= 0 && c3 <= 0 && c4 <= 0);
    }
}
