// Stand-in for the engine's rounding of a float vector to whole pixels.
using osuTK;

namespace osu.Framework.Graphics.Primitives;

public static class Vector2Rounding
{
    /// <summary>Rounds each component to the nearest whole number (halves to even).</summary>
    public static Vector2I Round(this Vector2 v) => new Vector2I((int)MathF.Round(v.X), (int)MathF.Round(v.Y));
}
