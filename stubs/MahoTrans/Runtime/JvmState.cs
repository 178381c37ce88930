// Stands in for the JVM library: classes, heap, event queue and the bunch loop; it runs no bytecode.
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Text;
using javax.microedition.ams.events;
using MahoTrans.Abstractions;
using MahoTrans.Loader;
using MahoTrans.Runtime.Config;
using MahoTrans.Runtime.Errors;
using MahoTrans.Runtime.Exceptions;
using MahoTrans.Runtime.Types;
using MahoTrans.Utils;
using Newtonsoft.Json;

namespace MahoTrans.Runtime;

public class JvmState : IDisposable
{
    public const int CYCLES_PER_BUNCH = 1024;

    public JvmState(ToolkitCollection toolkit, ExecutionManner manner)
    {
        Toolkit = toolkit;
        ExecutionManner = manner;
        EventQueue = new EventQueue(this);
        BunchInterval = toolkit.Clock.TicksPerCycleStep;
    }

    public ToolkitCollection Toolkit { get; }
    public ExecutionManner ExecutionManner { get; }
    public EventQueue EventQueue { get; }
    public AllocatorBehaviourOnOverflow OnOverflow { get; set; }
    public GraphicsFlow GraphicsFlow { get; set; }
    public MissingThingsHandling MissingThingsHandling { get; set; }

    #region Classes

    private readonly Dictionary<string, JavaClass> classes = new();
    private readonly Dictionary<Type, JavaClass> clrClasses = new();
    private bool locked;

    public IEnumerable<JavaClass> LoadedClasses => classes.Values;

    public long[] StaticFields { get; private set; } = [];
    public Field[] StaticFieldsOwners { get; private set; } = [];

    /// <summary>Registers the library's own java.* / javax.* classes.</summary>
    public void AddMahoTransLibrary()
    {
        foreach (var t in typeof(java.lang.Object).Assembly.GetTypes().Where(t => typeof(java.lang.Object).IsAssignableFrom(t)))
            addClass(JavaClass.FromClr(t));
    }

    public void AddJvmClasses(JarPackage jar, string moduleName)
    {
        foreach (var c in jar.Classes)
        {
            if (classes.ContainsKey(c.Name))
                Toolkit.LoadLogger?.Log(LoadIssueType.ClassWarning, c.Name, $"Class is already loaded; the one from {moduleName} is skipped.");
            else
                addClass(c);
        }
    }

    private void addClass(JavaClass c)
    {
        if (locked)
            throw new InvalidOperationException("Classes are locked.");
        classes[c.Name] = c;
        if (c.ClrType != null)
            clrClasses[c.ClrType] = c;
        Toolkit.Logger?.LogEvent(EventCategory.Loader, $"Loaded {c.Name}");
    }

    /// <summary>Links classes to their supers, gathers static fields and forbids further loading.</summary>
    public void LinkAndLock()
    {
        var all = classes.Values.ToArray();
        var statics = new List<Field>();
        for (var i = 0; i < all.Length; i++)
        {
            var c = all[i];
            Toolkit.LoadLogger?.ReportLinkProgress(i, all.Length, c.Name);
            // A class gets a super only when its CLR base type is registered here, unlike a JVM,
            // which links each class to the superclass its class file names.
            if (c.ClrType?.BaseType is { } b && clrClasses.TryGetValue(b, out var super))
                c.Super = super;
            statics.AddRange(c.Fields.Where(f => f.NativeField?.IsStatic == true));
        }

        StaticFieldsOwners = statics.ToArray();
        StaticFields = new long[statics.Count];
        locked = true;
    }

    public void CrossCompileLoaded()
    {
        var all = classes.Values.ToArray();
        for (var i = 0; i < all.Length; i++)
            Toolkit.LoadLogger?.ReportCompileProgress(i, all.Length, all[i].Name);
    }

    private JavaClass classOf(Type t)
    {
        lock (clrClasses)
        {
            if (clrClasses.TryGetValue(t, out var c))
                return c;
            return clrClasses[t] = JavaClass.FromClr(t);
        }
    }

    #endregion

    #region Heap

    /// <summary>
    /// Objects stay in this list until Dispose or a restore, no slot is reused and GcCount stays 0,
    /// unlike a JVM, whose collector frees objects nothing reaches.
    /// </summary>
    private List<java.lang.Object?> heap = [null];

    public long BytesAllocated { get; private set; }
    public long TotalMemory => 64 * 1024 * 1024;
    public int GcCount => 0;
    public int ObjectsOnFly { get; private set; }

    public T Allocate<T>() where T : java.lang.Object, new()
    {
        var obj = new T();
        PutToHeap(obj);
        return obj;
    }

    /// <summary>Takes an object in the heap and gives it its reference.</summary>
    public Reference PutToHeap(java.lang.Object obj)
    {
        obj.JavaClass = classOf(obj.GetType());
        lock (this)
        {
            obj.This = heap.Count;
            heap.Add(obj);
            ObjectsOnFly++;
            BytesAllocated += obj.JavaClass.Size;
        }

        Toolkit.HeapDebugger?.ObjectCreated(obj.This);
        return obj.This;
    }

    public Reference AllocateString(string value) => PutToHeap(new java.lang.String { Value = value });

    public java.lang.Object ResolveObject(Reference r) => ResolveOrNull<java.lang.Object>(r) ?? throw new JavaRuntimeError($"Reference {r.Index} points to no object.");

    public T Resolve<T>(Reference r) where T : java.lang.Object => ResolveObject(r) as T ?? throw new JavaRuntimeError($"Object {r.Index} is not {typeof(T).Name}.");

    public T? ResolveOrNull<T>(Reference r) where T : java.lang.Object
    {
        lock (this)
            return r.Index > 0 && r.Index < heap.Count ? heap[r.Index] as T : null;
    }

    public string? ResolveStringOrNull(Reference r) => r.IsNull ? null : Resolve<java.lang.String>(r).Value;

    #endregion

    #region Threads and exceptions

    /// <summary>
    /// Threads leave this list only on restore, as none of them runs or ends here, unlike a JVM,
    /// where a thread dies once its run method returns.
    /// </summary>
    public readonly List<JavaThread> AliveThreads = new();
    public readonly List<JavaThread> WaitingThreads = new();
    public int WakingUpQueueLength => 0;
    private int nextThreadId = 1;

    public JavaThread RegisterThread(java.lang.Thread model)
    {
        var t = new JavaThread(nextThreadId++, model.This);
        lock (AliveThreads)
            AliveThreads.Add(t);
        return t;
    }

    /// <summary>Raises a Java exception of type T into the calling Java code; never returns.</summary>
    [DoesNotReturn]
    public void Throw<T>() where T : java.lang.Throwable, new()
    {
        var t = Allocate<T>();
        t.Source = ThrowSource.MRE;
        t.StackTrace = new StackTrace(1).GetFrames().Select(f => (IMTStackFrame)new NativeStackFrame(f.GetMethod())).ToArray();
        Toolkit.Logger?.LogExceptionThrow(t.This);
        throw new JavaThrowable(t);
    }

    #endregion

    #region Loop

    private long cycleNumber;
    private volatile bool stopRequested;

    public long CycleNumber => Interlocked.Read(ref cycleNumber);

    /// <summary>Raised on the JVM thread after every bunch of 1024 cycles, with the cycle count reached.</summary>
    public event Action<long>? BetweenBunches;

    /// <summary>Real CLR ticks one bunch takes in <see cref="RunInContinuousMode"/>: the clock's ticks per bunch unless set; 0 runs flat out.</summary>
    public long BunchInterval { get; set; }

    public bool Running { get; private set; }

    /// <summary>
    /// Runs bunches on the calling thread, inside a context of this JVM, until <see cref="Stop"/> is called.
    /// A Java exception nobody catches ends the loop as <see cref="JavaUnhandledException"/>.
    /// </summary>
    public void RunInContinuousMode()
    {
        using var _ = new JvmContext(this);
        Running = true;
        try
        {
            var clock = Stopwatch.StartNew();
            long bunches = 0;
            while (!stopRequested)
            {
                // Waits in short sleeps until the bunch is due, so a stop is taken at once.
                var ahead = bunches * BunchInterval - clock.Elapsed.Ticks;
                if (ahead > TimeSpan.TicksPerMillisecond)
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromTicks(Math.Min(ahead, 50 * TimeSpan.TicksPerMillisecond)));
                    continue;
                }

                bunch();
                bunches++;
            }
        }
        finally
        {
            Running = false;
            stopRequested = false;
        }
    }

    /// <summary>Asks the loop to return after the bunch it runs; call it while <see cref="Running"/>.</summary>
    public void Stop() => stopRequested = true;

    /// <summary>Runs one bunch on the calling thread (debugger steps).</summary>
    public void ExecuteBunch()
    {
        using var _ = new JvmContext(this);
        bunch();
    }

    private void bunch()
    {
        EventQueue.DeliverAll();
        Interlocked.Add(ref cycleNumber, CYCLES_PER_BUNCH);
        BetweenBunches?.Invoke(CycleNumber);
    }

    public void InitQueue() => EventQueue.Initialized = true;

    #endregion

    #region Snapshot

    private static readonly JsonSerializerSettings json = new() { TypeNameHandling = TypeNameHandling.Auto };

    private class State
    {
        public long Cycle;
        public int NextThreadId;
        public List<int[]> Threads = new();
        public int[] Events = [];
        public long[] Statics = [];
    }

    /// <summary>Writes the heap, cycle count, threads, event queue and statics as a zip.</summary>
    public void Snapshot(Stream s)
    {
        using var zip = new ZipArchive(s, ZipArchiveMode.Create, true, Encoding.UTF8);
        lock (this)
        {
            zip.AddTextEntry("heap.json", JsonConvert.SerializeObject(heap, json));
            zip.AddTextEntry("state.json", JsonConvert.SerializeObject(new State
            {
                Cycle = CycleNumber, NextThreadId = nextThreadId,
                Threads = AliveThreads.Select(t => new[] { t.ThreadId, t.Model.Index }).ToList(),
                Events = EventQueue.Pending.Select(r => r.Index).ToArray(), Statics = StaticFields,
            }));
        }
    }

    /// <summary>Reads back what <see cref="Snapshot"/> wrote; the JVM must be stopped.</summary>
    public void RestoreSnapshot(Stream s)
    {
        using var zip = new ZipArchive(s, ZipArchiveMode.Read, true, Encoding.UTF8);
        var newHeap = JsonConvert.DeserializeObject<List<java.lang.Object?>>(zip.ReadTextEntry("heap.json"), json)!;
        var st = JsonConvert.DeserializeObject<State>(zip.ReadTextEntry("state.json"))!;
        lock (this)
        {
            heap = newHeap;
            foreach (var o in heap.OfType<java.lang.Object>())
                o.JavaClass = classOf(o.GetType());
            ObjectsOnFly = heap.Count(x => x != null);
            BytesAllocated = heap.OfType<java.lang.Object>().Sum(o => (long)o.JavaClass.Size);
            Interlocked.Exchange(ref cycleNumber, st.Cycle);
            nextThreadId = st.NextThreadId;
            AliveThreads.Clear();
            AliveThreads.AddRange(st.Threads.Select(t => new JavaThread(t[0], t[1])));
            EventQueue.Reset(st.Events.Select(i => (Reference)i));
            if (st.Statics.Length == StaticFields.Length)
                StaticFields = st.Statics;
        }
    }

    #endregion

    public void Dispose()
    {
        Stop();
        BetweenBunches = null;
        lock (this)
            heap = [null];
        EventQueue.Reset([]);
    }
}

/// <summary>Java events waiting for the event thread; delivered in FIFO order at the start of each bunch.</summary>
public class EventQueue
{
    private readonly JvmState jvm;
    private readonly Queue<Reference> queue = new();

    public EventQueue(JvmState jvm) => this.jvm = jvm;

    public bool Initialized { get; set; }

    public int Length
    {
        get
        {
            lock (queue)
                return queue.Count;
        }
    }

    public Reference[] Pending
    {
        get
        {
            lock (queue)
                return queue.ToArray();
        }
    }

    public void Enqueue<T>(Action<T> init) where T : Event, new()
    {
        var e = jvm.Allocate<T>();
        init(e);
        lock (queue)
            queue.Enqueue(e.This);
    }

    internal void Reset(IEnumerable<Reference> events)
    {
        lock (queue)
        {
            queue.Clear();
            foreach (var e in events)
                queue.Enqueue(e);
        }
    }

    internal void DeliverAll()
    {
        if (!Initialized)
            return;
        while (true)
        {
            Reference r;
            lock (queue)
                if (!queue.TryDequeue(out r))
                    return;
            var e = jvm.Resolve<Event>(r);
            jvm.Toolkit.Logger?.LogEvent(EventCategory.Events, $"{e.JavaClass.Name} delivered");
            try
            {
                e.Invoke(jvm);
            }
            catch (JavaThrowable t)
            {
                throw new JavaUnhandledException(t.Throwable);
            }
        }
    }
}
