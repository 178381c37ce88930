/*
 * Runs a JVM session as a timed run. Run snapshots memory after setup and opens the timeline and
 * run panels, then passes a countdown a callback that keeps the snapshot as the reset point and
 * starts the JVM. Flushes record the first cycle count at which any event tracker holds events,
 * and Reset reloads the snapshot and clears that mark.
 */
using System;
using MahoLator.Game.EventsV2;
using MahoLator.Game.Graphics.Lcdui;
using MahoLator.Game.Ui.Runner.Panels;
using MahoLator.Game.Ui.Runner.Snapshots;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Textures;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Rta;

[Cached]
public class RtaRunnerScreen : RunnerScreen
{
    public RtaRunnerScreen(JvmWrapper jvm, DrawableDisplay display):base(jvm, display)
    {
    }
    
    [Resolved]
    private EventRouterV2 router { get; set; } = null!;
    
    protected override PanelsManager CreatePanelsManager() => new RtaPanelsManager();
    protected override RunnerMenuBarBase CreateMenuBar() => new RtaRunnerMenuBar();

    public override void NofifyFlush()
    {
        base.NofifyFlush();

        // -1 means no events seen yet; once set, later flushes skip the scan.
        if (FirstFlushJvmCycles == -1)
        {
            foreach (var tracker in router.GetAllTrackers())
            {
                if (tracker.EventsCount <= 0) continue;
                FirstFlushJvmCycles = LastFlushJvmCycles;
                break;
            }
        }
    }

    /// <summary>
    /// Null until the countdown callback runs, so Reset does nothing before then.
    /// </summary>
    public ReadOnlyMemorySnapshot? ResetTarget;

    public override void Run()
    {
        try
        {
            Setup();
            var snap = new MemorySnapshot();
            SnapshotManager.TakeSnapshot(snap);
            
            PanelsManager.TogglePanel(typeof(TimelinePanel));
            PanelsManager.TogglePanel(typeof(RtaPanel));
            
            AddInternal(new RtaCountdown(() =>
            {
                // Taken before the JVM runs, so a reset returns to the pre-run state.
                ResetTarget = snap.AsReadOnly();
                Jvm.RunUnmanaged();
                ScreenName.TriggerChange();
            }));
        }
        catch (Exception ex)
        {
            OnJvmException(ex);
        }
    }

    public void Reset()
    {
        if (ResetTarget == null) return;
        FirstFlushJvmCycles = -1;
        SnapshotManager.LoadSnapshot(ResetTarget, true);
        // Cleared again so any mark set while the snapshot loads is discarded.
        FirstFlushJvmCycles = -1;
    }
}
