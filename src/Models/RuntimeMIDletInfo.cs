using MahoLator.Game.Toolkits;
using MahoTrans.Abstractions;
using MahoTrans.Runtime;
using MahoTrans.Runtime.Config;
using MahoTrans.ToolkitImpls.Clocks;

namespace MahoLator.Game.Models;

/// <summary>
/// Detached copy of a MIDlet's settings for one run. It builds the run's clock, fonts and
/// execution manner, and captures and applies the compact record kept in replays and snapshots.
/// </summary>
public class RuntimeMIDletInfo : MIDletInfo
{
    public CompactMIDletInfo Capture() => new(JarSHA1)
    {
        Width = ScreenWidth.Value,
        Height = ScreenHeight.Value,
        FontLarge = FontSizeLarge.Value,
        FontMedium = FontSizeMedium.Value,
        FontSmall = FontSizeSmall.Value,
        SoftHeight = SoftKeysPanelHeight.Value,
        OnOverflow = OnOverflow.Value,
        TicksPerCycle = TicksPerCycle.Value,
        StartingTick = StartingTick.Value,
        Font = Font.Value,
        GraphicsFlow = GraphicsFlow.Value,
        OnMissing = OnMissing.Value,
        CompilationMode = Compilation.Value,
        RealTimeClock = Clock.Value == ClockToolkit.RealTime,
    };

    /// <summary>
    /// Takes over a replay's settings. A record of another JAR or one made on the real-time clock
    /// can't be replayed, so both throw and leave this copy as it was.
    /// </summary>
    public void Apply(in CompactMIDletInfo info)
    {
        if (info.JarSHA1 != JarSHA1)
            throw new HashMismatchException(JarSHA1, info.JarSHA1);
        if (info.RealTimeClock)
            throw new UncompatibleRunModeException();

        ScreenWidth.Value = info.Width;
        ScreenHeight.Value = info.Height;
        FontSizeLarge.Value = info.FontLarge;
        FontSizeMedium.Value = info.FontMedium;
        FontSizeSmall.Value = info.FontSmall;
        SoftKeysPanelHeight.Value = info.SoftHeight;
        OnOverflow.Value = info.OnOverflow;
        TicksPerCycle.Value = info.TicksPerCycle;
        StartingTick.Value = info.StartingTick;
        Font.Value = info.Font;
        GraphicsFlow.Value = info.GraphicsFlow;
        OnMissing.Value = info.OnMissing;
        Compilation.Value = info.CompilationMode;
        if (Clock.Value == ClockToolkit.RealTime)
            Clock.Value = ClockToolkit.Strict;
    }

    public Clock CreateClock() => Clock.Value switch
    {
        ClockToolkit.Strict => new StrictClock(TicksPerCycle.Value, StartingTick.Value),
        ClockToolkit.Weak => new FastForwardClock(TicksPerCycle.Value, StartingTick.Value),
        _ => new RealTimeClock(),
    };

    public FontProperties CreateFonts() => new(FontSizeLarge.Value, FontSizeMedium.Value, FontSizeSmall.Value, Font.Value);

    /// <summary>
    /// Only the real-time clock runs the machine untied from its cycle count.
    /// </summary>
    public ExecutionManner CreateManner() => Clock.Value switch
    {
        ClockToolkit.Strict => ExecutionManner.Strict,
        ClockToolkit.Weak => ExecutionManner.Unlocked,
        _ => ExecutionManner.Interpreted,
    };

    public void ApplySettings(JvmState jvm)
    {
        jvm.OnOverflow = OnOverflow.Value;
        jvm.GraphicsFlow = GraphicsFlow.Value;
        jvm.MissingThingsHandling = OnMissing.Value;
    }
}
