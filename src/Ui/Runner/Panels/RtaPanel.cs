/*
 * Shows run-time figures for the running JVM, refreshed every frame. A one-second repeating task
 * samples the cycle counter to work out a cycles-per-second rate. Update turns cycle counts into
 * times using the JVM toolkit clock and the runner screen's first and last flush cycle counts. It
 * also shows the host threads' frame rates, the wall-clock time and the JAR hash. Any exception
 * during a refresh is swallowed, so the labels keep their previous text for that frame.
 */
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Models;
using MahoLator.Game.Ui.Runner.Components;
using MahoTrans.Abstractions;
using osu.Framework.Allocation;
using osu.Framework.Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Platform;
using osu.Framework.Timing;
using System;

namespace MahoLator.Game.Ui.Runner.Panels;

public partial class RtaPanel : RunnerPanel
{
    public override float HorizontalWeight { get; } = 1f;

    /// <summary>
    /// The three host thread clocks stay unset until load runs, and Update reads their frame rates.
    /// </summary>
    private ThrottledFrameClock drawClock = null!;
    private ThrottledFrameClock updateClock = null!;
    private ThrottledFrameClock inputClock = null!;

    /// <summary>
    /// Rows are addressed by index (0 TIME through 6 JAR hash), so reordering the Children array
    /// changes which label each value lands in.
    /// </summary>
    private readonly FillFlowContainer<BelleLabelledLine> lines;

    [Resolved]
    private JvmWrapper jvm { get; set; } = null!;

    [Resolved]
    private RunnerScreen runnerScreen { get; set; } = null!;

    /// <summary>
    /// lastCycles is the counter value at the previous one-second sample; lastDeltaCycles is the
    /// growth since then, which makes it cycles per second.
    /// </summary>
    private long lastCycles;
    private long lastDeltaCycles;

    public RtaPanel()
    {
        InternalChild = new BelleCompactSection
        {
            Text = "RTA info",
            Child = lines = new FillFlowContainer<BelleLabelledLine>
            {
                Padding = new MarginPadding { Horizontal = 5 },
                Direction = FillDirection.Vertical,
                RelativeSizeAxes = Axes.Both,
                Children = new[]
                {
                    new BelleLabelledLine
                    {
                        Label = "TIME",
                        Margin = new MarginPadding { Top = 5, Bottom = 20 },
                        Child = { Margin = new MarginPadding { Top = 5 } }
                    },
                    new BelleLabelledLine
                    {
                        Label = "Passed time"
                    },
                    new BelleLabelledLine
                    {
                        Label = "JVM speed"
                    },
                    new BelleLabelledLine
                    {
                        Label = "Current cycle"
                    },
                    new BelleLabelledLine
                    {
                        Label = "Frontend performance"
                    },
                    new BelleLabelledLine
                    {
                        Label = "Real time"
                    },
                    new BelleLabelledLine
                    {
                        Label = "JAR hash"
                    },
                }
            }
        };
        // Only the TIME row's value gets the large wireframe digit font; the other rows keep the
        // default.
        lines[0].Child.Font = BelleFonts.WireframeDigits.With(size: 40);
    }

    [BackgroundDependencyLoader]
    private void load(GameHost host, RuntimeMIDletInfo midlet)
    {
        drawClock = host.DrawThread.Clock;
        updateClock = host.UpdateThread.Clock;
        inputClock = host.InputThread.Clock;

        // The hash is set once at load and is not refreshed afterwards.
        lines[6].Text = midlet.JarSHA1;
    }

    protected override void LoadComplete()
    {
        // Repeats every 1000 ms. Example: the counter reads 5,000,000 at one sample and 7,048,000
        // at the next, so lastDeltaCycles is 2,048,000 and the speed row shows 2000kCpS.
        Scheduler.AddDelayed(() =>
        {
            var cycleNumber = jvm.Jvm.CycleNumber;

            lastDeltaCycles = cycleNumber - lastCycles;
            lastCycles = cycleNumber;
        }, 1000, true);
        base.LoadComplete();
    }

    protected override void Update()
    {
        try
        {
            var cycleNumber = jvm.Jvm.CycleNumber;
            Clock clock = jvm.Jvm.Toolkit.Clock;
            var time = new TimeSpan(clock.GetPassedClrTicks(cycleNumber));

            // A negative first-flush count means no flush has been recorded yet, so a dashed
            // placeholder is shown instead of a time.
            if (runnerScreen.FirstFlushJvmCycles < 0)
            {
                lines[0].Text = "--:--:--,---";
            }
            else
            {
                var deltaCycles = runnerScreen.LastFlushJvmCycles - runnerScreen.FirstFlushJvmCycles;
                // The cycle delta times TicksPerCycleStep, divided by 1024, gives TimeSpan ticks.
                // For example, 2048 cycles at 10,000 ticks per step is 20,000 ticks, which is 2
                // ms.
                var runnerTime = new TimeSpan(deltaCycles * clock.TicksPerCycleStep / 1024);
                lines[0].Text = printTime(runnerTime);
            }

            lines[1].Text = printTime(time);
            // Integer division truncates: 1,500,000 cycles per second shows as 1464kCpS.
            lines[2].Text = $"{lastDeltaCycles / 1024}kCpS";
            lines[3].Text = $"{jvm.Jvm.CycleNumber:D12}";
            // The order is input, update, draw, each zero-padded to four digits.
            lines[4].Text = $"{inputClock.FramesPerSecond:0000}hz / {updateClock.FramesPerSecond:0000}hz / {drawClock.FramesPerSecond:0000}hz";
            lines[5].Text = printRealTime();
        }
        catch
        {
        }

        base.Update();
    }

    private string printRealTime()
    {
        DateTime dt = DateTime.Now;
        return $"{dt.Day:00}.{dt.Month:00}.{dt.Year:0000} {dt.Hour:00}:{dt.Minute:00}:{dt.Second:00}.{dt.Millisecond:000}";
    }

    /// <summary>
    /// Hours come from the floored TotalHours, so they do not wrap at a day. A span of 1.5 days
    /// prints as 36:00:00,000, and the milliseconds follow a comma.
    /// </summary>
    private static string printTime(TimeSpan time) => $"{(int)Math.Floor(time.TotalHours):D2}:{time.Minutes:D2}:{time.Seconds:D2},{time.Milliseconds:000}";
}
