/*
 * Lays out runner panels in two columns at the left and right edges, each 20% of the width. Add
 * places a new panel in its column just above the top, then RefreshPositioning animates every
 * panel into its slot. Remove also refreshes the layout. Left and Right animate to the width taken
 * on each side, so other layout can follow them.
 */
using System.Collections.Generic;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class SidePanelsContainer : Container<RunnerPanel>
{
    private const float columns_width = 0.2f;

    [Resolved]
    private PanelsManager manager { get; set; } = null!;

    public float Left { get; private set; }

    public float Right { get; private set; }

    public SidePanelsContainer()
    {
        RelativeSizeAxes = Axes.Both;
        Size = new Vector2(1f);
    }

    public override void Add(RunnerPanel drawable)
    {
        drawable.RelativeSizeAxes = Axes.Both;
        drawable.RelativePositionAxes = Axes.Both;
        drawable.Anchor = Anchor.TopLeft;
        drawable.Origin = Anchor.TopLeft;
        // x is 0 for the left column or 0.8 (1 − columns_width) for the right, and y −0.5 starts
        // the panel above the top so it slides in.
        drawable.Position = new Vector2(manager.GetPositionFor(drawable).Value == PanelPosition.Left ? 0 : 0.8f, -0.5f);
        drawable.Size = new Vector2(columns_width, 0.5f);

        base.Add(drawable);
        RefreshPositioning();
    }

    public override bool Remove(RunnerPanel drawable, bool disposeImmediately)
    {
        var result = base.Remove(drawable, disposeImmediately);
        RefreshPositioning();
        return result;
    }

    public void RefreshPositioning()
    {
        var columns = new List<RunnerPanel>[2] { new(), new() };
        foreach (var draw in Content)
        {
            var i = manager.GetPositionFor(draw).Value == PanelPosition.Left ? 0 : 1;
            columns[i].Add(draw);
        }

        // Each side animates over 500 ms to 0 when its column is empty, or to 0.2 otherwise.
        this.TransformTo(nameof(Left), columns[0].Count == 0 ? 0 : columns_width, 500, Easing.OutQuint);
        this.TransformTo(nameof(Right), columns[1].Count == 0 ? 0 : columns_width, 500, Easing.OutQuint);

        for (var i = 0; i < columns.Length; i++)
        {
            var column = columns[i];
            var posX = i == 0 ? 0 : 0.8f;
            // Height is split evenly, so three panels get h = 1/3 at y = 0, 1/3 and 2/3. For an
            // empty column h is infinite, but the loop below never runs.
            var h = 1f / column.Count;
            var p = 0f;
            foreach (var panel in column)
            {
                panel.ResizeTo(new Vector2(columns_width, h), 500, Easing.OutQuint);
                panel.MoveTo(new Vector2(posX, p), 500, Easing.OutQuint);
                p += h;
            }
        }
    }
}
