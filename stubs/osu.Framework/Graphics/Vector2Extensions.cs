// Stand-in for the engine's Vector2Extensions.
using osuTK;

namespace osu.Framework.Graphics;

public static class Vector2Extensions
{
    /// <summary>Multiplies the point (x, y, 1) by the row-major matrix.</summary>
    public static Vector2 Transform(this Vector2 v, Matrix3 m) =>
        new(v.X * m.M11 + v.Y * m.M21 + m.M31, v.X * m.M12 + v.Y * m.M22 + m.M32);
}
