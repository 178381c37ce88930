/*
 * Shows every JVM static field, one WatcherEntry per entry in StaticFieldsOwners, listed by class
 * name, and copies the values from StaticFields into the entries each frame.
 */
using System.Linq;
using MahoLator.Game.Graphics;
using MahoLator.Game.Ui.Runner.Components;
using MahoLator.Game.Ui.Runner.Windows.WatcherComponents;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using Math = System.Math;

namespace MahoLator.Game.Ui.Runner.Windows;

public partial class StaticsWatcher : RunnerStandaloneWindow
{
    [Resolved]
    private JvmWrapper jvm { get; set; }

    private WatcherEntry[] lines;

    [BackgroundDependencyLoader]
    private void load()
    {
        Text = "Static fields";
        createList();
    }

    protected override void Update()
    {
        base.Update();
        long[] fields = jvm.Jvm.StaticFields;

        // Requires StaticFields to be no longer than the owner list captured at load, since index
        // i addresses the same slot in both arrays.
        for (int i = 0; i < fields.Length; i++)
        {
            lines[i].Value = fields[i];
        }
    }

    private void createList()
    {
        var pairs = jvm.Jvm.StaticFieldsOwners.Select(x => (x.ClassName, new WatcherEntry(x))).ToArray();

        // lines keeps the owner order, not the display order: with owners [B.x, A.y], A.y is shown
        // first but StaticFields[0] still updates B.x.
        lines = pairs.Select(x => x.Item2).ToArray();

        Child = new MLScrollContainer(Direction.Vertical)
        {
            RelativeSizeAxes = Axes.Both,
            Child = new FillFlowContainer
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Direction = FillDirection.Vertical,
                Spacing = new(5),
                ChildrenEnumerable = pairs.GroupBy(x => x.Item1).OrderBy(g => g.Key).SelectMany(g => g)
                    .Select(x => x.Item2)
            }
        };
    }
}
