// Stand-in for the engine's Track: a silent track whose time runs on a stopwatch and which fires Completed at its end.
using osu.Framework.Bindables;
using osu.Framework.Timing;

namespace osu.Framework.Audio.Track;

public class Track : IDisposable
{
    /// <summary>Raised (on a thread-pool thread) when the playing track reaches its Length.</summary>
    public event Action? Completed;

    public string Name { get; }
    public double Length { get; set; }
    public BindableNumber<double> Volume { get; } = new BindableDouble(1) { MinValue = 0, MaxValue = 1 };

    private readonly StopwatchClock clock = new();
    private readonly object sync = new();
    private Timer? timer;
    private bool disposed;

    public Track(double length, string name = "virtual")
    {
        Length = length;
        Name = name;
    }

    public double CurrentTime
    {
        get
        {
            lock (sync) return Math.Clamp(clock.CurrentTime, 0, Length);
        }
    }

    public bool IsRunning
    {
        get
        {
            lock (sync) return clock.IsRunning;
        }
    }

    public bool IsAlive
    {
        get
        {
            lock (sync) return !disposed;
        }
    }

    public void Start()
    {
        lock (sync)
        {
            if (disposed || clock.IsRunning) return;
            if (clock.CurrentTime >= Length) clock.Seek(0);
            clock.Start();
            arm();
        }
    }

    public void Stop()
    {
        lock (sync)
        {
            clock.Stop();
            clock.Seek(Math.Clamp(clock.CurrentTime, 0, Length));
            disarm();
        }
    }

    /// <summary>Moves to a position, clamped to the track. Returns whether it was inside it.</summary>
    public bool Seek(double position)
    {
        lock (sync)
        {
            clock.Seek(Math.Clamp(position, 0, Length));
            if (clock.IsRunning) arm();
        }

        return position >= 0 && position <= Length;
    }

    public void Restart()
    {
        Stop();
        Seek(0);
        Start();
    }

    private void arm()
    {
        timer?.Dispose();
        double left = Math.Max(0, Length - clock.CurrentTime);
        timer = new Timer(_ => onTimer(), null, TimeSpan.FromMilliseconds(left), Timeout.InfiniteTimeSpan);
    }

    private void disarm()
    {
        timer?.Dispose();
        timer = null;
    }

    private void onTimer()
    {
        lock (sync)
        {
            if (!clock.IsRunning || disposed) return;

            if (clock.CurrentTime < Length)
            {
                arm();
                return;
            }

            clock.Stop();
            clock.Seek(Length);
            disarm();
        }

        Completed?.Invoke();
    }

    public void Dispose()
    {
        lock (sync)
        {
            disposed = true;
            clock.Stop();
            disarm();
        }

        GC.SuppressFinalize(this);
    }
}
