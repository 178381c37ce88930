// Stand-in for the engine's DrawSizePreservingFillContainer: its content keeps TargetDrawSize and is scaled to fill the container.
using osuTK;

namespace osu.Framework.Graphics.Containers;

public partial class DrawSizePreservingFillContainer : Container
{
    private readonly Container content;

    protected override Container<Drawable> Content => content;

    /// <summary>
    /// Ignored here, where Update always takes the smaller ratio; the engine honours each strategy.
    /// </summary>
    public DrawSizePreservationStrategy Strategy { get; set; } = DrawSizePreservationStrategy.Minimum;

    public Vector2 TargetDrawSize { get; set; } = new(1024, 768);

    public DrawSizePreservingFillContainer()
    {
        RelativeSizeAxes = Axes.Both;
        AddInternal(content = new Container());
    }

    protected override void Update()
    {
        base.Update();

        float scale = Math.Min(DrawWidth / TargetDrawSize.X, DrawHeight / TargetDrawSize.Y);
        if (scale <= 0 || float.IsNaN(scale) || float.IsInfinity(scale)) return;

        content.Scale = new Vector2(scale);
        content.Size = DrawSize / scale;
    }
}

public enum DrawSizePreservationStrategy
{
    Minimum,
}
