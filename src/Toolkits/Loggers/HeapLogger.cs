using MahoLator.Game.IO;
using MahoLator.Game.Models;
using MahoTrans.Abstractions;
using MahoTrans.Runtime;
using osu.Framework.Platform;

namespace MahoLator.Game.Toolkits.Loggers;

/// <summary>
/// Heap tracer: writes one line per allocated object (cycle, reference, class) to a text file in
/// the MIDlet's data folder, heap-&lt;date&gt;.log.
/// </summary>
public class HeapLogger : IHeapDebugger, IDisposable
{
    private readonly StreamWriter writer;

    private HeapLogger(Stream stream)
    {
        writer = new StreamWriter(stream);
        writer.WriteLine("cycle\treference\tclass");
    }

    public static HeapLogger Create(GameHost host, RuntimeMIDletInfo midlet)
    {
        var name = $"heap-{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.log";
        return new HeapLogger(StorageStructure.GetMIDletFolder(midlet, host).GetStream(name, FileAccess.Write, FileMode.Create));
    }

    public void ObjectCreated(Reference obj)
    {
        var jvm = JvmContext.Jvm;
        lock (writer)
            writer.WriteLine($"{jvm.CycleNumber}\t{obj.Index}\t{jvm.ResolveObject(obj).JavaClass.Name}");
    }

    public void Dispose()
    {
        lock (writer)
            writer.Dispose();
    }
}
