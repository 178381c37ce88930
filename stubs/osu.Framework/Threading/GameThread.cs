// Stand-in for the engine's GameThread and AudioThread: a named loop with its own throttled clock and scheduler.
using osu.Framework.Timing;

namespace osu.Framework.Threading;

public class GameThread
{
    public string Name { get; }
    public ThrottledFrameClock Clock { get; } = new();

    public GameThread(string name) => Name = name;

    public double ActiveHz { get; set; } = 1000;
    public double InactiveHz { get; set; } = 60;
}

public class AudioThread() : GameThread("Audio");
