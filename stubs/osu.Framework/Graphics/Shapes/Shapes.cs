// Stand-in for osu!framework's shapes and edge effects: plain drawables, nothing is drawn.
using osu.Framework.Graphics.Containers;
using osuTK;

namespace osu.Framework.Graphics.Shapes
{
    public class Box : Drawable
    {
        public Vector2 EdgeSmoothness { get; set; }
    }

    public class Circle : CircularContainer
    {
        public Circle() => InternalChild = new Box { RelativeSizeAxes = Axes.Both };
    }

    public class EquilateralTriangle : Box
    {
    }
}

namespace osu.Framework.Graphics.Effects
{
    /// <summary>
    /// Only None and Glow here; the framework's enum also has Shadow.
    /// </summary>
    public enum EdgeEffectType
    {
        None,
        Glow,
    }

    public struct EdgeEffectParameters
    {
        public EdgeEffectType Type;
        public Colour4 Colour;
        public float Radius;
    }
}
