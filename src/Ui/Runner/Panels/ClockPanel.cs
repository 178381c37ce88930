/*
 * Shows the emulated machine's clock as four text lines: speed, cycle number, emulated wall time
 * and elapsed emulated time. LoadComplete starts a repeating 1000 ms sampler that stores how far
 * the cycle counter moved, and Update redraws every line each frame from the live JVM state plus
 * that stored rate. The toolkit's clock turns a cycle number into CLR ticks, the 100 ns units that
 * DateTime and TimeSpan use.
 */
using System;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Ui.Runner.Components;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using System.Globalization;

namespace MahoLator.Game.Ui.Runner.Panels
{
    public partial class ClockPanel : RunnerPanel
    {
        [Resolved]
        private JvmWrapper jvm { get; set; } = null!;

        /// <summary>
        /// Update writes to these rows by index, so their order here fixes which text goes where.
        /// </summary>
        private readonly FillFlowContainer<BelleLabelledLine> lines;

        private long lastCycles;

        /// <summary>
        /// Cycles counted during the last full one-second sample. It stays zero until the first
        /// sample fires, so the speed line reads 0kCpS for about the first second.
        /// </summary>
        private long lastDeltaCycles;

        public ClockPanel()
        {
            AddInternal(new BelleCompactSection
            {
                Text = "Clock",
                Child = new MLScrollContainer(Direction.Vertical)
                {
                    RelativeSizeAxes = Axes.Both,
                    Child = lines = new FillFlowContainer<BelleLabelledLine>
                    {
                        Padding = new MarginPadding { Horizontal = 5 },
                        Direction = FillDirection.Vertical,
                        RelativeSizeAxes = Axes.X,
                        AutoSizeAxes = Axes.Y,
                        Children =
                        [
                            new BelleLabelledLine { Label = "JVM speed" },
                            new BelleLabelledLine { Label = "Current cycle" },
                            new BelleLabelledLine { Label = "Current time" },
                            new BelleLabelledLine { Label = "Passed time" },
                        ]
                    }
                }
            });
        }

        protected override void Update()
        {
            // If any read or format step throws, the catch swallows it and the rows not yet
            // rewritten this frame keep their previous text.
            try
            {
                var cycle = jvm.Jvm.CycleNumber;

                var currentTime = new DateTime(jvm.Jvm.Toolkit.Clock.GetCurrentClrTicks(cycle));

                var passedTime = new TimeSpan(jvm.Jvm.Toolkit.Clock.GetPassedClrTicks(cycle));

                var locked = jvm.Jvm.Toolkit.Clock is MahoTrans.ToolkitImpls.Clocks.StrictClock ? " (locked)" : "";

                // Integer division by 1024: 2,048,000 cycles in a second shows as 2000kCpS.
                lines[0].Text = $"{lastDeltaCycles / 1024}kCpS{locked}";

                // This rereads the counter instead of using cycle, so it may be a little ahead of
                // the time lines. D12 pads 5 to 000000000005.
                lines[1].Text = $"{jvm.Jvm.CycleNumber:D12}";

                lines[2].Text = currentTime.ToString(CultureInfo.CurrentCulture);

                // Hours come from TotalHours, not Hours, so they keep counting past a day: 90061.5
                // s shows as 25:01:01.500.
                lines[3].Text = $"{(int)Math.Floor(passedTime.TotalHours):D2}:{passedTime.Minutes:D2}:{passedTime.Seconds:D2}.{passedTime.Milliseconds:000}";
            }
            catch { }
        }

        protected override void LoadComplete()
        {
            // Samples the cycle counter every 1000 ms, repeating, and keeps the difference as a
            // per-second rate. Update reads that stored rate each frame instead of computing it
            // from frame timing. The first sample counts from the cycle the sampling starts at.
            lastCycles = jvm.Jvm.CycleNumber;
            Scheduler.AddDelayed(() =>
            {
                var cycles = jvm.Jvm.CycleNumber;

                lastDeltaCycles = cycles - lastCycles;

                lastCycles = cycles;

            }, 1000, true);

            base.LoadComplete();
        }

        public override float HorizontalWeight => 1f;
    }
}
