using System.Text;
using MahoTrans.Runtime;
using Newtonsoft.Json;

namespace MahoLator.Game.EventsV2;

/// <summary>
/// Callbacks scheduled from the JVM, UI and audio threads, dispatched in order on the JVM thread.
/// </summary>
public class CallbackQueue
{
    /// <summary>
    /// Concrete callback types are written with the list, so a snapshot rebuilds the same classes.
    /// </summary>
    private static readonly JsonSerializerSettings settings = new()
    {
        TypeNameHandling = TypeNameHandling.Auto,
    };

    private readonly List<CallbackBase> queue = new();

    public void Schedule(CallbackBase callback)
    {
        lock (queue)
            queue.Add(callback);
    }

    /// <summary>
    /// Runs everything queued so far. Callbacks scheduled while dispatching wait for the next call.
    /// </summary>
    public void Dispatch(JvmState jvm)
    {
        CallbackBase[] pending;
        lock (queue)
        {
            if (queue.Count == 0)
                return;
            pending = queue.ToArray();
            queue.Clear();
        }

        foreach (var callback in pending)
            callback.Dispatch(jvm);
    }

    /// <summary>
    /// Pending callbacks as a UTF-8 JSON list (callbacks.json in a snapshot folder).
    /// </summary>
    public byte[] TakeSnapshot()
    {
        lock (queue)
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(queue, settings));
    }

    /// <summary>
    /// Replaces the queue with the callbacks of a snapshot taken by <see cref="TakeSnapshot"/>.
    /// </summary>
    public void RestoreSnapshot(byte[] data)
    {
        var list = JsonConvert.DeserializeObject<List<CallbackBase>>(Encoding.UTF8.GetString(data), settings)!;
        lock (queue)
        {
            queue.Clear();
            queue.AddRange(list);
        }
    }
}
