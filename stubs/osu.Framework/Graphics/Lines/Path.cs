// Stand-in for the engine's Path and SmoothPath: a polyline that knows its vertices and bounds (nothing is drawn).
using osuTK;

namespace osu.Framework.Graphics.Lines;

public partial class Path : Drawable
{
    private IReadOnlyList<Vector2> vertices = Array.Empty<Vector2>();

    public float PathRadius { get; set; } = 10;

    public Axes AutoSizeAxes { get; set; } = Axes.Both;

    public IReadOnlyList<Vector2> Vertices
    {
        get => vertices;
        set
        {
            vertices = value;
            if (vertices.Count == 0) return;

            // The bounds of the vertices, widened by the radius, give the auto size.
            var max = new Vector2(vertices.Max(v => v.X), vertices.Max(v => v.Y)) + new Vector2(PathRadius * 2);
            if (AutoSizeAxes.HasFlag(Axes.X)) Width = max.X;
            if (AutoSizeAxes.HasFlag(Axes.Y)) Height = max.Y;
        }
    }
}

public partial class SmoothPath : Path
{
}
