// Stand-in for the engine's ThreadSafety: which thread is the update thread.
namespace osu.Framework.Development;

public static class ThreadSafety
{
    [ThreadStatic]
    private static bool isUpdateThread;

    /// <summary>True only on the thread that runs the update loop. The host sets it on that thread.</summary>
    public static bool IsUpdateThread
    {
        get => isUpdateThread;
        set => isUpdateThread = value;
    }
}
