/*
 * Lays runner panels side by side along the bottom of the parent, in an area 30% of its height,
 * with widths proportional to each panel's HorizontalWeight. Panels go into the inner Content,
 * whose relative height animates to 1 when the first panel arrives and to 0 when the last is
 * removed or all are cleared, so the area collapses when empty. Adding a panel, or removing one
 * that is not the last, re-runs the layout.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using MahoLator.Game.Graphics;
using Vector2 = osuTK.Vector2;

namespace MahoLator.Game.Ui.Runner.Components;

public sealed class BottomPanelsContainer : Container<RunnerPanel>
{
    private readonly VerticalResizeHandle handle;

    protected override Container<RunnerPanel> Content { get; }

    public float PanelsHeight => Content.DrawHeight;

    public BottomPanelsContainer()
    {
        Content = new Container<RunnerPanel>
        {
            RelativeSizeAxes = Axes.Both,
            Height = 0,
            Width = 1
        };
        AlwaysPresent = true;
        RelativeSizeAxes = Axes.Both;
        Height = 0.3f;
        Anchor = Origin = Anchor.BottomCentre;

        AddInternal(Content);
        AddInternal(handle = new VerticalResizeHandle(this, 120, 100)
        {
            Height = 25,
            RelativeSizeAxes = Axes.X
        });
    }

    public override void Add(RunnerPanel drawable)
    {
        if (Content.Count == 0) showPanel();
        drawable.RelativeSizeAxes = Axes.Both;
        drawable.RelativePositionAxes = Axes.Both;
        drawable.Y = 0;
        // Content.Count is read before base.Add, so only the first panel starts at X 0; later ones
        // start at the right edge and slide into place when refreshPositioning animates them.
        drawable.X = Content.Count == 0 ? 0 : 1;
        drawable.Size = new Vector2(1f);
        base.Add(drawable);
        refreshPositioning();
    }

    public override bool Remove(RunnerPanel drawable, bool disposeImmediately)
    {
        // Removing the last panel collapses the area and skips the relayout.
        if (Count == 1)
        {
            hidePanel();
            return base.Remove(drawable, disposeImmediately);
        }

        var result = base.Remove(drawable, disposeImmediately);
        refreshPositioning();
        return result;
    }

    public override void Clear(bool disposeChildren)
    {
        hidePanel();
        base.Clear(disposeChildren);
    }

    private void refreshPositioning()
    {
        float weightSum = 0;
        foreach (var panel in Content)
        {
            weightSum += panel.HorizontalWeight;
        }

        // Weights 1 and 3 give unit 0.25, so widths 0.25 and 0.75 placed at X 0 and 0.25.
        float unit = 1f / weightSum;
        float currentX = 0;
        foreach (var panel in Content.Children)
        {
            var width = panel.HorizontalWeight * unit;
            panel.ResizeTo(new Vector2(width, 1), 500, Easing.OutQuint);
            panel.MoveTo(new Vector2(currentX, 0), 500, Easing.OutQuint);
            currentX += width;
        }
    }

    private void hidePanel()
    {
        if (IsLoaded) Content.ResizeHeightTo(0, 200, Easing.OutQuint);
        else Content.Height = 0;
    }

    private void showPanel()
    {
        if (IsLoaded) Content.ResizeHeightTo(1, 200, Easing.OutQuint);
        else Content.Height = 1;
    }
}
