using System.Threading;
using MahoTrans.Runtime;
using osu.Framework.Bindables;

namespace MahoLator.Game;

/// <summary>
/// Owns a MIDlet's JVM and the thread that runs it. The machine either runs freely, runs bunch by
/// bunch while a debugger predicate allows, or is paused; while paused, the debugger may step it.
/// </summary>
public class JvmWrapper
{
    public JvmState Jvm { get; }

    /// <summary>
    /// True while the run thread is alive. Changes arrive on the run thread.
    /// </summary>
    public readonly Bindable<bool> JvmRunning = new();

    /// <summary>
    /// Flipped whenever the JVM state is replaced (a snapshot load), so views drop objects they hold.
    /// </summary>
    public readonly Bindable<bool> InvalidateFlag = new();

    /// <summary>
    /// Raised on the thread that ran the JVM when it threw; after that the state is undefined.
    /// </summary>
    public event Action<Exception>? OnCrash;

    public bool UndefinedState { get; private set; }

    private Thread? thread;

    /// <summary>
    /// Set when the run thread steps through <see cref="StepWhile"/>; such a run is stopped with
    /// <see cref="stepStop"/>, a free run with <see cref="JvmState.Stop"/>.
    /// </summary>
    private bool stepping;

    private volatile bool stepStop;

    public JvmWrapper(JvmState jvm)
    {
        Jvm = jvm;
    }

    /// <summary>
    /// Starts free running on a new thread. Does nothing if the JVM already runs.
    /// </summary>
    public void RunUnmanaged() => start(false, Jvm.RunInContinuousMode);

    /// <summary>
    /// Runs bunch after bunch on the run thread until the predicate returns false or the JVM is
    /// stopped.
    /// </summary>
    public void StepWhile(Func<JvmState, bool> keepGoing) => start(true, () =>
    {
        while (!stepStop && keepGoing(Jvm))
            Jvm.ExecuteBunch();
    });

    /// <summary>
    /// Asks the run thread to stop and returns at once; <see cref="JvmRunning"/> turns false when it
    /// has.
    /// </summary>
    public void StopUnmanaged()
    {
        lock (this)
        {
            if (thread == null)
                return;
            if (stepping)
                stepStop = true;
            else
                Jvm.Stop();
        }
    }

    /// <summary>
    /// Stops the run thread and waits for it. Called on the run thread itself (a MIDlet exiting),
    /// it only asks, since waiting there would never end.
    /// </summary>
    public void StopBlocking()
    {
        var t = thread;
        StopUnmanaged();
        if (t != null && t != Thread.CurrentThread)
            t.Join();
    }

    /// <summary>
    /// Runs one bunch on the calling thread. Only while paused.
    /// </summary>
    public void Step()
    {
        if (thread != null)
            return;
        try
        {
            Jvm.ExecuteBunch();
        }
        catch (Exception e)
        {
            crash(e);
        }
    }

    /// <summary>
    /// Runs at least one bunch, then until the thread is back at the call depth it had, or died.
    /// </summary>
    public void StepOver(JavaThread javaThread) => stepUntilShallower(javaThread, javaThread.CallDepth + 1);

    /// <summary>
    /// Runs at least one bunch, then until the thread returns from its current frame, or died.
    /// </summary>
    public void StepOut(JavaThread javaThread) => stepUntilShallower(javaThread, javaThread.CallDepth);

    private void stepUntilShallower(JavaThread javaThread, int depth)
    {
        var bunches = 0;
        StepWhile(_ => bunches++ == 0 || (isAlive(javaThread) && javaThread.CallDepth >= depth));
    }

    private bool isAlive(JavaThread javaThread)
    {
        lock (Jvm.AliveThreads)
            return Jvm.AliveThreads.Contains(javaThread);
    }

    private void start(bool step, Action body)
    {
        lock (this)
        {
            if (thread != null)
                return;
            stepping = step;
            stepStop = false;
            thread = new Thread(() => run(body)) { Name = "JVM", IsBackground = true };
            JvmRunning.Value = true;
            thread.Start();
        }
    }

    private void run(Action body)
    {
        try
        {
            body();
        }
        catch (Exception e)
        {
            crash(e);
        }
        finally
        {
            // Under the lock, so a run started meanwhile can't be reported as stopped.
            lock (this)
            {
                thread = null;
                JvmRunning.Value = false;
            }
        }
    }

    private void crash(Exception e)
    {
        UndefinedState = true;
        OnCrash?.Invoke(e);
    }
}
