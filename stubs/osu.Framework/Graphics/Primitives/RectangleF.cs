// Stand-in for the engine's RectangleF: an axis-aligned float rectangle.
using osuTK;

namespace osu.Framework.Graphics.Primitives;

public struct RectangleF
{
    public float X, Y, Width, Height;

    public RectangleF(float x, float y, float width, float height)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
    }

    public readonly float Right => X + Width;
    public readonly float Bottom => Y + Height;

}
