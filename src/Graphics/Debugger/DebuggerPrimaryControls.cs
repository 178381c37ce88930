/*
 * Fills the debugger's control strip with six buttons, each tied to a RunnerAction input. Resume
 * runs the JVM through the wrapper, and the continue button opens the conditions editor on the
 * panel instead of running. The three step buttons forward to the resolved DebuggerPanel. The last
 * button breaks into an attached CLR debugger. The actions are lambdas that read resolved
 * dependencies only when invoked, after injection.
 */
using System.Runtime.CompilerServices;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Graphics.Debugger;

public class DebuggerPrimaryControls : DebuggerControlsFillFlow
{
    public DebuggerPrimaryControls()
    {
        Children = new Drawable[]
        {
            new DebuggerActionButton(Input.RunnerAction.ResumeJvm)
            {
                Icon = FontAwesome.Solid.PlayCircle,
                Action = () =>
                {
                    jvm.RunUnmanaged();
                }
            },
            new DebuggerActionButton(Input.RunnerAction.ContinueUntil, "Open conditions")
            {
                Icon = FontAwesome.Solid.FastForward,
                Action = () =>
                {
                    debuggerPanel.ShowConditions();
                }
            },
            new DebuggerActionButton(Input.RunnerAction.Step)
            {
                Icon = FontAwesome.Solid.LevelDownAlt,
                Action = performStep
            },
            new DebuggerActionButton(Input.RunnerAction.StepOver)
            {
                Icon = FontAwesome.Solid.LongArrowAltRight,
                Action = performStepOver
            },
            new DebuggerActionButton(Input.RunnerAction.StepOut)
            {
                Icon = FontAwesome.Solid.LevelUpAlt,
                Action = performStepOut
            },
            new DebuggerActionButton(Input.RunnerAction.ClrBreak)
            {
                Icon = FontAwesome.Solid.Bug,
                Action = breakClrDebugger
            },
        };
    }

    /// <summary>
    /// Only breaks when a CLR debugger is attached; otherwise the user gets a toast.
    /// </summary>
    private void breakClrDebugger()
    {
        if (!System.Diagnostics.Debugger.IsAttached)
        {
            toasts.Push(ToastType.Info, "CLR debugger is not attached. Attach it first using your IDE.");
            return;
        }
        
        breakClrDebuggerInternal();
    }

    /// <summary>
    /// NoInlining keeps this as its own stack frame, and NoOptimization keeps its body, including
    /// the read of jvm.Jvm, as written when the break is hit.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
    private void breakClrDebuggerInternal()
    {
        _ = jvm.Jvm;
        System.Diagnostics.Debugger.Break();
    }

    [ResolvedAttribute]
    private JvmWrapper jvm { get; set; } = null!;

    [ResolvedAttribute]
    private IToastsContainer toasts { get; set; } = null!;

    [ResolvedAttribute]
    private DebuggerPanel debuggerPanel { get; set; } = null!;
    
    private void performStep() => debuggerPanel.PerformStep();
    
    private void performStepOver() => debuggerPanel.PerformStepOver();
    
    private void performStepOut() => debuggerPanel.PerformStepOut();
}
