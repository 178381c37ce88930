/*
 * Shows JVM and frame statistics in a vertical scroll list, rewritten on every update. It reads
 * the last frame duration from the runner screen and thread, queue, object, GC and memory counters
 * from the JVM. Any exception while reading them is swallowed, so the labels keep their previous
 * values.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Ui.Runner.Components;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace MahoLator.Game.Ui.Runner.Panels;

public partial class StatisticsPanel : RunnerPanel
{
    private readonly FillFlowContainer<BelleLabelledLine> lines;

    public override float HorizontalWeight => 1f;

    [Resolved]
    private JvmWrapper jvm { get; set; } = null!;

    [Resolved]
    private RunnerScreen runnerScreen { get; set; } = null!;

    public StatisticsPanel()
    {
        InternalChild = new BelleCompactSection
        {
            Text = "Statistics",
            Child = new MLScrollContainer(Direction.Vertical)
            {
                RelativeSizeAxes = Axes.Both,
                Child = lines = new FillFlowContainer<BelleLabelledLine>
                {
                    Padding = new MarginPadding { Horizontal = 5 },
                    Direction = FillDirection.Vertical,
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Children = new[]
                    {
                        new BelleLabelledLine { Label = "Frame time" },
                        new BelleLabelledLine { Label = "Threads" },
                        new BelleLabelledLine { Label = "Queue length" },
                        new BelleLabelledLine { Label = "Alive objects" },
                        new BelleLabelledLine { Label = "GC times" },
                        new BelleLabelledLine { Label = "Memory" }
                    }
                }
            }
        };
    }

    protected override void Update()
    {
        try
        {
            var frameDuration = runnerScreen.LastFrameDuration;
            // The frame duration is treated as 100 ns ticks. Integer division by 100 comes first,
            // then float division by 100 gives milliseconds. For example, 166,667 becomes 1666,
            // then 16.66, which displays as "16.7ms (60.0 fps)".
            var advFrameDuration = (frameDuration / 100) / 100f;
            lines[0].Text = $"{advFrameDuration:F1}ms ({10_000_000 / (double)frameDuration:F1} fps)";
            // Shown as alive threads + waiting threads + threads queued to wake up.
            lines[1].Text = $"{jvm.Jvm.AliveThreads.Count} + {jvm.Jvm.WaitingThreads.Count} + {jvm.Jvm.WakingUpQueueLength}";
            lines[2].Text = $"{jvm.Jvm.EventQueue.Length}";
            lines[3].Text = $"{jvm.Jvm.ObjectsOnFly}";
            lines[4].Text = $"{jvm.Jvm.GcCount}";
            // Both figures are truncated to whole kilobytes by integer division.
            lines[5].Text = $"{jvm.Jvm.BytesAllocated / 1024}kb / {jvm.Jvm.TotalMemory / 1024}kb";
        }
        catch
        {
        }
    }
}
