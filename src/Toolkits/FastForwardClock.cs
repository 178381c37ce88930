/*
 * Converts an execution tick count into wall-clock time: each tick adds RealTicksPerBunch/1024 CLR
 * ticks after StartTicks, so emulated time can run faster or slower than real time, and every
 * query here derives from that one formula.
 */
using MahoTrans.Abstractions;

namespace MahoLator.Game.Toolkits;

#pragma warning disable CA1416
public class FastForwardClock : Clock
{
    public long RealTicksPerBunch;
    public readonly long StartTicks;

    private static readonly long unix_epoch = DateTimeOffset.UnixEpoch.Ticks;

    public FastForwardClock(int ticksPerBunch, long startTicks)
    {
        TicksPerCycleStep = 10;
        RealTicksPerBunch = ticksPerBunch;
        StartTicks = startTicks;
    }

    public override void Init()
    {
    }

    public override long GetCurrentMs(long currentTick)
    {
        // Multiplying before dividing keeps the fraction; e.g. tick 5000 at 2048 gives 10000 CLR
        // ticks, one millisecond past StartTicks, and the result is then shifted to milliseconds
        // since the Unix epoch.
        return (currentTick * RealTicksPerBunch / 1024 + StartTicks - unix_epoch) / TimeSpan.TicksPerMillisecond;
    }

    public override long GetCurrentJvmMs(long currentTick)
    {
        return GetCurrentMs(currentTick);
    }

    public override long GetCurrentClrTicks(long currentCycle)
    {
        return currentCycle * RealTicksPerBunch / 1024 + StartTicks;
    }

    public override long GetPassedClrTicks(long currentCycle)
    {
        return currentCycle * RealTicksPerBunch / 1024;
    }
}
#pragma warning restore CA1416
