/*
 * Runs an action on the update thread and blocks the caller until the action has finished. On the
 * update thread it runs inline; otherwise it is scheduled and the caller waits on a gate that the
 * runner sets after the action returns.
 */
namespace MahoLator.Game.Utils;

using System;
using System.Threading;
using osu.Framework.Development;
using osu.Framework.Threading;

public static class SynchronizationUtils
{
    public static void RunOnUpdateBlocking<T>(this Scheduler scheduler, Action<T> action, T args)
    {
        // Running inline avoids waiting on work that only this thread could run.
        if (ThreadSafety.IsUpdateThread)
        {
            action(args);
            return;
        }

        var gate = new ManualResetEventSlim();

        gate.Reset();

        // A static runner with struct state passes the action and argument without capturing a
        // closure.
        scheduler.Add(BlockingRunnerData<T>.Run, new BlockingRunnerData<T>(gate, action, args), forceScheduled: true);

        gate.Wait();
        gate.Dispose();
    }

    private readonly struct BlockingRunnerData<T>(ManualResetEventSlim gate, Action<T> action, T args)
    {
        public readonly ManualResetEventSlim Gate = gate;
        public readonly Action<T> Action = action;
        public readonly T Args = args;

        public static void Run(BlockingRunnerData<T> state)
        {
            state.Action(state.Args);
            state.Gate.Set();
        }
    }
}
