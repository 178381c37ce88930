using MahoTrans.Runtime;

namespace MahoLator.Game.EventsV2;

/// <summary>
/// A piece of work for the JVM thread, queued from any thread and run between bunches. Subclasses
/// keep their state in public fields, so a pending callback survives a snapshot as JSON.
/// </summary>
public abstract class CallbackBase
{
    public abstract void Dispatch(JvmState jvm);
}
