/*
 * Builds the clock part of a MIDlet setup form: a dropdown for the clock kind with a description
 * text, plus fields for the starting tick and for the tick count per 1024 cycles. Those fields are
 * faded out for the real-time clock. Local bindables are tied to the injected MIDlet record in
 * load, so edits reach it directly. LoadComplete then subscribes with immediate invocation, so the
 * description, the visibility and the derived date and rate texts match the stored values from the
 * start.
 */
using System;
using MahoLator.Game.Graphics.Belle.Fields;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace MahoLator.Game.Ui.MIDletSetup;

public sealed partial class ClockSection : Container<BelleSection>
{
    [Resolved]
    private DatabasedMIDletInfo midlet { get; set; } = null!;

    /// <summary>
    /// These defaults only hold until load binds each bindable to the matching MIDlet bindable.
    /// After that, both share one value, and edits flow both ways.
    /// </summary>
    private readonly Bindable<ClockToolkit> clock = new(ClockToolkit.RealTime);
    private readonly BindableLong startTime = new(0);
    private readonly BindableInt ticksPerBunch = new(0);

    /// <summary>
    /// Holds the start-tick and rate controls. It is created in the constructor so that load can
    /// fill it and LoadComplete can fade it.
    /// </summary>
    private readonly FillFlowContainer strictSetup;
    private readonly TextFlowContainer clockDescription;

    private readonly BelleLabelledText startTimePrint;
    private readonly BelleLabelledText tickRatePrint;
    private readonly BelleLabelledText bunchRatePrint;

    public ClockSection()
    {
        strictSetup = new FillFlowContainer
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Direction = FillDirection.Vertical,
        };

        clockDescription = new TextFlowContainer
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Margin = new MarginPadding
            {
                Top = 5,
            },
        };

        startTimePrint = new BelleLabelledText
        {
            Label = "Date at JVM start",
        };

        tickRatePrint = new BelleLabelledText
        {
            Label = "Time per 1024 JVM cycles",
        };

        bunchRatePrint = new BelleLabelledText
        {
            Label = "1024 JVM cycles per 1 second",
        };

        RelativeSizeAxes = Axes.X;
        AutoSizeAxes = Axes.Y;
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        // Binding happens before LoadComplete subscribes, so the first immediate callbacks see the
        // MIDlet's stored values and not the defaults above.
        clock.BindTo(midlet.Clock);
        startTime.BindTo(midlet.StartingTick);
        ticksPerBunch.BindTo(midlet.TicksPerCycle);

        Child = new BelleSection
        {
            Text = "Clock",
            Children = new Drawable[]
            {
                new BelleLabelWrapper
                {
                    Label = "Clock type",
                    Child = new FillFlowContainer
                    {
                        AutoSizeAxes = Axes.Y,
                        RelativeSizeAxes = Axes.X,
                        Direction = FillDirection.Vertical,
                        Children = new Drawable[]
                        {
                            new BelleEnumDropdown<ClockToolkit>
                            {
                                Current = clock,
                                Width = 300,
                            },
                            clockDescription,
                        },
                    },
                },
                strictSetup,
            },
        };

        strictSetup.Children = new Drawable[]
        {
            new BelleLabelWrapper
            {
                Label = "Tick at JVM start",
                Child = new BelleLongField
                {
                    Width = 300,
                    CurrentNumber = startTime,
                },
            },
            startTimePrint,
            new BelleLabelWrapper
            {
                Label = "CLR ticks per 1024 JVM cycles (lower = faster)",
                Child = new BelleIntegerField
                {
                    Width = 300,
                    CurrentNumber = ticksPerBunch,
                },
            },
            tickRatePrint,
            bunchRatePrint,
        };
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        clock.BindValueChanged(e =>
        {
            // Alpha is 0 for RealTime and 1 for Strict and Weak. The controls exist in every mode;
            // only their visibility changes.
            strictSetup.FadeTo(e.NewValue == ClockToolkit.RealTime ? 0 : 1);
            // Each known clock kind gets its own text. Any other enum value throws
            // ArgumentOutOfRangeException from inside this change callback.
            clockDescription.Text = e.NewValue switch
            {
                ClockToolkit.RealTime =>
                    "Allows midlet to run as fast as possible and gives it real time information. This is how KEmulator, J2MELoader, S60, S40 and basically all KVMs/JVMs/emulators work.",
                ClockToolkit.Strict =>
                    "Most accurate clock. Locks JVM to specific tickrate and provides time based on it.",
                ClockToolkit.Weak =>
                    "Accurate but not stable clock. Works as strict clock, but doesn't care about exact time synchronization, which leads to lower CPU usage.",
                _ => throw new ArgumentOutOfRangeException(),
            };
        }, true);

        startTime.BindValueChanged(e =>
        {
            // The long is read as DateTime ticks of 100 ns, so 0 prints DateTime.MinValue in this
            // format. Values below 0 or past DateTime.MaxValue make the DateTime constructor
            // throw.
            startTimePrint.Text = new DateTime(e.NewValue).ToString("dd.MM.yyyy HH:mm:ss");
        }, true);

        ticksPerBunch.BindValueChanged(e =>
        {
            // TicksPerMillisecond is 10000, so 10000 ticks shows 1.00ms and 5000 ticks shows
            // 0.50ms.
            double milliseconds = e.NewValue / (double)TimeSpan.TicksPerMillisecond;
            tickRatePrint.Text = $"{milliseconds:F2}ms";

            // The same tick count is turned into a rate: 10000000 / 10000 = 1000.0 per second. A
            // value of 0 divides a double by zero and gives infinity instead of an exception.
            // Negative input gives a negative rate.
            double frequency = TimeSpan.TicksPerSecond / (double)e.NewValue;
            bunchRatePrint.Text = $"{frequency:F1}";
        }, true);
    }
}
