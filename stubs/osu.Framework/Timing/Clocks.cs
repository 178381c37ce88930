// Stand-in for the engine's clocks: a stopwatch with a rate, a framed clock over a source, a throttled frame clock.
using System.Diagnostics;

namespace osu.Framework.Timing;

public interface IClock
{
    double CurrentTime { get; }
    double Rate { get; }
    bool IsRunning { get; }
}

public interface IFrameBasedClock : IClock
{
    double ElapsedFrameTime { get; }
    double FramesPerSecond { get; }
    void ProcessFrame();
}

/// <summary>Time in ms from a stopwatch, scaled by Rate from the moment Rate is set.</summary>
public class StopwatchClock : IClock
{
    private readonly Stopwatch stopwatch = new();
    private double rateChangeElapsed;
    private double rateChangeTime;
    private double seekOffset;
    private double rate = 1;

    public StopwatchClock(bool start = false)
    {
        if (start) Start();
    }

    public double CurrentTime => seekOffset + rateChangeTime + (stopwatch.Elapsed.TotalMilliseconds - rateChangeElapsed) * rate;

    public double Rate
    {
        get => rate;
        set
        {
            if (rate == value) return;
            rateChangeTime = CurrentTime - seekOffset;
            rateChangeElapsed = stopwatch.Elapsed.TotalMilliseconds;
            rate = value;
        }
    }

    public bool IsRunning => stopwatch.IsRunning;

    public void Start() => stopwatch.Start();
    public void Stop() => stopwatch.Stop();

    public bool Seek(double position)
    {
        seekOffset += position - CurrentTime;
        return true;
    }
}

/// <summary>Takes the source's time once a frame, so readers within a frame see one time.</summary>
public class FramedClock : IFrameBasedClock
{
    public IClock Source { get; private set; }

    private readonly bool processSource;
    private double fpsWindowStart;
    private int framesInWindow;

    public FramedClock(IClock? source = null, bool processSource = true)
    {
        this.processSource = processSource;
        Source = source ?? new StopwatchClock(true);
        CurrentTime = LastFrameTime = fpsWindowStart = Source.CurrentTime;
    }

    public double CurrentTime { get; protected set; }
    public double LastFrameTime { get; private set; }
    public double ElapsedFrameTime => CurrentTime - LastFrameTime;
    public double FramesPerSecond { get; private set; }
    public double Rate => Source.Rate;
    public bool IsRunning => Source.IsRunning;

    public virtual void ProcessFrame()
    {
        if (processSource && Source is IFrameBasedClock framed) framed.ProcessFrame();

        LastFrameTime = CurrentTime;
        CurrentTime = Source.CurrentTime;

        framesInWindow++;
        double sinceWindow = CurrentTime - fpsWindowStart;
        if (sinceWindow >= 1000 || sinceWindow < 0)
        {
            FramesPerSecond = sinceWindow > 0 ? framesInWindow * 1000 / sinceWindow : 0;
            fpsWindowStart = CurrentTime;
            framesInWindow = 0;
        }
    }
}

/// <summary>A thread's framed clock. The hosts run every thread's frame on the update loop, which keeps the pace, so it never waits.</summary>
public class ThrottledFrameClock : FramedClock;
