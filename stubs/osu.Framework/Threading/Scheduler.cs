// Stand-in for the engine's Scheduler: tasks queued from any thread, run by Update() on the owner's thread.
using osu.Framework.Development;
using osu.Framework.Timing;

namespace osu.Framework.Threading;

public class Scheduler
{
    private IClock clock;
    private readonly List<ScheduledDelegate> queue = new();
    private readonly List<ScheduledDelegate> timed = new();

    /// <param name="clock">The clock delayed tasks wait on.</param>
    public Scheduler(IClock clock) => this.clock = clock;

    /// <summary>Switches the clock, keeping the time left on each delayed task.</summary>
    public void UpdateClock(IClock newClock)
    {
        lock (queue)
        {
            double shift = newClock.CurrentTime - clock.CurrentTime;
            foreach (var t in timed) t.ExecutionTime += shift;
            clock = newClock;
        }
    }

    public ScheduledDelegate? Add(Action task, bool forceScheduled = true)
    {
        if (!forceScheduled && ThreadSafety.IsUpdateThread)
        {
            task();
            return null;
        }

        var d = new ScheduledDelegate(task);
        Add(d);
        return d;
    }

    public ScheduledDelegate? Add<T>(Action<T> task, T data, bool forceScheduled = true) => Add(() => task(data), forceScheduled);

    public void Add(ScheduledDelegate task)
    {
        lock (queue)
        {
            if (task.ExecutionTime > 0 || task.RepeatInterval >= 0) timed.Add(task);
            else queue.Add(task);
        }
    }

    public ScheduledDelegate AddDelayed(Action task, double timeUntilRun, bool repeat = false)
    {
        ScheduledDelegate d;
        lock (queue)
        {
            d = new ScheduledDelegate(task, clock.CurrentTime + timeUntilRun, repeat ? timeUntilRun : -1);
            timed.Add(d);
        }

        return d;
    }

    public ScheduledDelegate AddDelayed<T>(Action<T> task, T data, double timeUntilRun, bool repeat = false) =>
        AddDelayed(() => task(data), timeUntilRun, repeat);

    public void CancelDelayedTasks()
    {
        lock (queue)
        {
            foreach (var t in timed) t.Cancel();
            timed.Clear();
        }
    }

    /// <summary>Runs the tasks queued so far and the delayed ones that are due. Returns how many ran.</summary>
    public int Update()
    {
        List<ScheduledDelegate> due;
        lock (queue)
        {
            due = new List<ScheduledDelegate>(queue);
            queue.Clear();

            double now = clock.CurrentTime;
            foreach (var t in timed.Where(t => t.ExecutionTime <= now).OrderBy(t => t.ExecutionTime).ToList())
            {
                due.Add(t);
                if (t.RepeatInterval >= 0 && !t.Cancelled)
                    t.ExecutionTime = Math.Max(t.ExecutionTime + t.RepeatInterval, now);
                else
                    timed.Remove(t);
            }

            timed.RemoveAll(t => t.Cancelled);
        }

        int count = 0;
        foreach (var t in due)
        {
            if (t.Cancelled) continue;
            t.RunTask();
            count++;
        }

        return count;
    }
}

public class ScheduledDelegate
{
    private readonly Action task;

    public double ExecutionTime { get; internal set; }
    public double RepeatInterval { get; }
    public bool Cancelled { get; private set; }
    public bool Completed { get; private set; }

    public ScheduledDelegate(Action task, double executionTime = 0, double repeatInterval = -1)
    {
        this.task = task;
        ExecutionTime = executionTime;
        RepeatInterval = repeatInterval;
    }

    public void Cancel() => Cancelled = true;

    public void RunTask()
    {
        if (Cancelled) return;
        task();
        if (RepeatInterval < 0) Completed = true;
    }
}
