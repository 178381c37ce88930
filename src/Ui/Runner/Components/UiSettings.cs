/*
 * Fixed-width form that lists toggles for the runner's panels and, when PanelsManager allows it,
 * buttons that open state-view windows. The constructor sets the layout, while the sections are
 * added in load because they need the injected PanelsManager.
 */
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Ui.Runner.Windows;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class UiSettings : NavigableForm
{
    [Resolved]
    private PanelsManager panels { get; set; } = null!;

    public UiSettings()
    {
        // The width is fixed at 350 units and the height grows with the sections added in load.
        RelativeSizeAxes = Axes.None;
        Width = 350;
        AutoSizeAxes = Axes.Y;
        Direction = FillDirection.Vertical;
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        // Creates one toggle button for each entry in AvailablePanels, using the list as it stands
        // when load runs.
        Add(new BelleCompactSection
        {
            Text = "General UI",
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Child = new FillFlowContainer { RelativeSizeAxes = Axes.X, AutoSizeAxes = Axes.Y, Direction = FillDirection.Vertical, ChildrenEnumerable = panels.AvailablePanels.Select(x => new PanelToggleButton(x.Icon, x.Panel)) }
        });

        // Without state-view tools, the form holds only the General UI section.
        if (panels.AllowStateViewTools)
        {
            Add(new BelleCompactSection
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Text = "Memory & state view",
                Child = new FillFlowContainer
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Direction = FillDirection.Vertical,
                    Children =
                    [
                        new WindowOpenButton<StaticsWatcher>(FontAwesome.Solid.Glasses, "Statics watcher"),
                        new WindowOpenButton<AudioWatcher>(FontAwesome.Solid.Music, "Media watcher"),
                    ],
                },
            });
        }
    }
}
