/*
 * Draws one local variable slot as a debugger row, with its raw long value formatted for its
 * primitive type. A non-zero reference gets a focus body and opens an object-watcher window on
 * click. A zero reference is treated as not clickable.
 */
using MahoLator.Game.ClrHost;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Ui.Runner;
using MahoLator.Game.Ui.Runner.Windows;
using MahoTrans.Runtime;
using osu.Framework.Allocation;
using osu.Framework.Input.Events;

namespace MahoLator.Game.Graphics.Debugger;

public class DrawableLocal : DebuggerItem
{
    public readonly long Value;

    private readonly JvmState jvm;
    
    [ResolvedAttribute]
    private RunnerScreen runnerScreen { get; set; } = null!;
    
    private readonly bool isRef;
    
    public DrawableLocal(int index, PrimitiveType type, long value, JvmState state) : base(index)
    {
        Value = value;
        jvm = state;
        // A zero reference value counts as null, so it gets no click target.
        isRef = type == PrimitiveType.Reference && Value != 0;
        
        Icon = type.GetIcon(value);
        Text = type.GetValue(value, state);

        // Depth 1 places the focus body behind the row's other content.
        if(isRef)
            AddInternal(new BelleMultiFocusBody { Depth = 1 });
    }

    protected override bool OnClick(ClickEvent e)
    {
        // Returning false leaves the click unhandled for non-reference or null values.
        if (!isRef)
            return false;
        
        runnerScreen.OpenWindow(ObjectWatcher.CreateFor(jvm.ResolveObject((Reference)Value)));
        return true;

    }
}
