/*
 * Builds the debugger panel, which keeps exactly one of three sub-panels visible: the stepping
 * view, the pause-conditions editor or the running-JVM stub. The choice follows the wrapper's
 * running flag and the conditions buttons. The stepping view pairs the thread list with an
 * explorer for the selected thread. Step commands from the controls call into the wrapper and then
 * refresh the list and, for a single step, the explorer. SelectedThread is the shared selection:
 * thread rows write it, and the panel rebuilds the explorer whenever it changes.
 */
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Debugger.Conditions;
using MahoLator.Game.Ui.Runner.Components;
using MahoTrans.Runtime;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace MahoLator.Game.Graphics.Debugger;

[Cached]
public partial class DebuggerPanel : RunnerPanel
{
    /// <summary>
    /// Bound copy of the wrapper's running flag, assigned in load.
    /// </summary>
    private IBindable<bool> jvmRunning = null!;
    
    private readonly Drawable debuggerSubPanel;
    private readonly Drawable runtimeSubPanel;
    private readonly ConditionsSubPanel conditionsSubPanel;

    public DebuggerPanel()
    {
        // list and explorerContainer are field initializers, so they already exist when this
        // constructor body uses them.
        AddInternal(debuggerSubPanel = new Container
        {
            RelativeSizeAxes = Axes.Both,
            Children = new Drawable[]
            {
                explorerContainer,
                new Container
                {
                    RelativeSizeAxes = Axes.Y,
                    Width = 215,
                    Child = new Container
                    {
                        RelativeSizeAxes = Axes.Both,
                        Children = new Drawable[]
                        {
                            new BelleCompactSection
                            {
                                // The top padding of 60 leaves room for the 60-high Debugger
                                // controls section that sits in the same container.
                                Text = "All threads",
                                Padding = new MarginPadding { Top = 60 },
                                Child = list
                            },
                            new BelleCompactSection
                            {
                                RelativeSizeAxes = Axes.X,
                                Height = 60,
                                Text = "Debugger",
                                Child = new DebuggerPrimaryControls()
                            }
                        }
                    }
                }
            }
        });
        // All three sub-panels start visible; the running-flag handler in LoadComplete hides the
        // ones that do not apply.
        AddInternal(conditionsSubPanel = new ConditionsSubPanel());
        AddInternal(runtimeSubPanel = new DebuggerRuntimeStub());
    }

    /// <summary>
    /// Advances the whole JVM by one step without naming a thread, then redraws the list and the
    /// current explorer, if there is one, to match.
    /// </summary>
    public void PerformStep()
    {
        jvm.Step();
        list.RefreshList();
        
        if(explorerContainer.Count > 0)
            explorerContainer.Child.Refresh();
    }
    
    public void PerformStepOver()
    {
        // Step over and step out act on one thread, so they do nothing but show a toast when none
        // is selected.
        if (SelectedThread.Value == null)
        {
            toasts.Push(ToastType.Info, "Select a thread to perform step in it.");
            return;
        }

        jvm.StepOver(SelectedThread.Value);
        list.RefreshList();
    }
    
    public void PerformStepOut()
    {
        if (SelectedThread.Value == null)
        {
            toasts.Push(ToastType.Info, "Select a thread to perform step in it.");
            return;
        }

        jvm.StepOut(SelectedThread.Value);
        list.RefreshList();
    }
    
    public void RunWithConditions()
    {
        // The predicate checks every alive thread that has an active frame against every
        // condition. It returns false at the first match, and true when nothing matches or the
        // Conditions list is empty.
        jvm.StepWhile(state =>
        {
            foreach (var thread in state.AliveThreads)
            {
                var frame = thread.ActiveFrame;
                
                if (frame == null)
                    continue;
                
                foreach (var condition in Conditions)
                {
                    if (condition.MustPause(frame))
                        // Condition requires the JVM to pause
                        return false;
                }
            }

            // No conditions require the JVM to pause
            return true;
        });
    }

    /// <summary>
    /// The selected thread shared with every DrawableJavaThread; null means none is selected, and
    /// the explorer is then empty.
    /// </summary>
    public readonly Bindable<JavaThread?> SelectedThread = new(null);
    public readonly List<IPauseCondition> Conditions = new();
    
    public void ShowConditions()
    {
        // Sub-panel switching is ignored while the JVM runs, so the runtime stub stays on screen.
        if(jvmRunning.Value)
            return;
        
        conditionsSubPanel.Show();
        debuggerSubPanel.Hide();
        runtimeSubPanel.Hide();
    }
    
    public void HideConditions()
    {
        if(jvmRunning.Value)
            return;
        
        conditionsSubPanel.Hide();
        debuggerSubPanel.Show();
        runtimeSubPanel.Hide();
    }

    [ResolvedAttribute]
    private JvmWrapper jvm { get; set; } = null!;

    [ResolvedAttribute]
    private IToastsContainer toasts { get; set; } = null!;

    private Bindable<bool> jvmInvalidate = null!;
    
    [BackgroundDependencyLoader]
    private void load()
    {
        // Bound copies track the wrapper's flags without holding their own values; jvm is already
        // resolved when this loader runs.
        jvmRunning = jvm.JvmRunning.GetBoundCopy();
        jvmInvalidate = jvm.InvalidateFlag.GetBoundCopy();
    }

    protected override void LoadComplete()
    {
        // Any invalidation clears the selection, and that clears the explorer through the
        // SelectedThread handler.
        jvmInvalidate.BindValueChanged(_ =>
        {
            list.RefreshList();
            SelectedThread.Value = null;
        });
        
        jvmRunning.BindValueChanged(e =>
        {
            // Schedule defers the panel switch to this drawable's update loop instead of running
            // it inside the change callback.
            Schedule(() =>
            {
                if (e.NewValue)
                {
                    runtimeSubPanel.Show();
                    debuggerSubPanel.Hide();
                    conditionsSubPanel.Hide();
                    return;
                }
                
                runtimeSubPanel.Hide();
                conditionsSubPanel.Hide();
                debuggerSubPanel.Show();

                if (SelectedThread.Value != null)
                {
                    // After a pause, a thread that is no longer alive is deselected; one that is
                    // still alive keeps its explorer, which is refreshed.
                    if (jvm.Jvm.AliveThreads.Contains(SelectedThread.Value))
                    {
                        if(explorerContainer.Count > 0)
                            explorerContainer.Child.Refresh();
                    }
                    else
                        SelectedThread.Value = null;
                }
                
                list.RefreshList();
            });
        }, true);

        SelectedThread.BindValueChanged(e =>
        {
            // The container holds at most one explorer, which is why explorerContainer.Child is
            // used after a Count check.
            explorerContainer.Clear();

            if(e.NewValue?.ActiveFrame != null)
                explorerContainer.Add(new ThreadExplorer(e.NewValue));
        }, true);
        
        base.LoadComplete();
    }

    public override float HorizontalWeight => 1.5f;

    private readonly ThreadsList list = new();
    /// <summary>
    /// The left padding of 215 matches the width of the thread column, so the explorer sits beside
    /// it.
    /// </summary>
    private readonly Container<ThreadExplorer> explorerContainer = new()
    {
        RelativeSizeAxes = Axes.Both,
        Padding = new MarginPadding { Left = 215 },
    };
}
