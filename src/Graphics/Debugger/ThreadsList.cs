using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace MahoLator.Game.Graphics.Debugger;

/// <summary>
/// One row per live thread of the JVM. Rebuilt on request, since threads change only while the
/// machine runs or steps.
/// </summary>
public partial class ThreadsList : CompositeDrawable
{
    [Resolved]
    private JvmWrapper jvm { get; set; } = null!;

    private readonly FillFlowContainer<DrawableJavaThread> flow;

    public ThreadsList()
    {
        RelativeSizeAxes = Axes.Both;
        InternalChild = new MLScrollContainer(Direction.Vertical)
        {
            RelativeSizeAxes = Axes.Both,
            Child = flow = new FillFlowContainer<DrawableJavaThread>
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Direction = FillDirection.Vertical,
            }
        };
    }

    public void RefreshList()
    {
        flow.Clear();
        lock (jvm.Jvm.AliveThreads)
        {
            foreach (var thread in jvm.Jvm.AliveThreads)
                flow.Add(new DrawableJavaThread(thread));
        }
    }
}
