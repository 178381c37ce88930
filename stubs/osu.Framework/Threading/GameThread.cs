// Stand-in for the engine's GameThread and AudioThread: a named loop with its own throttled clock and scheduler.
using osu.Framework.Timing;

namespace osu.Framework.Threading;

public class GameThread
{
    public string Name { get; }
    public ThrottledFrameClock Clock { get; } = new();
    public Scheduler Scheduler { get; }

    private double activeHz = 1000;
    private double inactiveHz = 60;
    private bool isActive = true;

    public GameThread(string name, Func<bool>? isThisThread = null)
    {
        Name = name;
        Scheduler = new Scheduler(isThisThread, Clock);
        applyHz();
    }

    public double ActiveHz
    {
        get => activeHz;
        set
        {
            activeHz = value;
            applyHz();
        }
    }

    public double InactiveHz
    {
        get => inactiveHz;
        set
        {
            inactiveHz = value;
            applyHz();
        }
    }

    /// <summary>Whether the window is active; picks ActiveHz or InactiveHz as the frame limit.</summary>
    public bool IsActive
    {
        get => isActive;
        set
        {
            isActive = value;
            applyHz();
        }
    }

    private void applyHz() => Clock.MaximumUpdateHz = isActive ? activeHz : inactiveHz;
}

public class AudioThread() : GameThread("Audio");
