/*
 * Renders one bytecode instruction of a method body as a debugger row. The row's icon comes from
 * the instruction's opcode, and its text is the method's pretty-printed form of the instruction,
 * using the JVM state.
 */
using MahoLator.Game.ClrHost;
using MahoTrans.Runtime;
using MahoTrans.Utils;
using osu.Framework.Allocation;

namespace MahoLator.Game.Graphics.Debugger;

public class DrawableInstruction : DebuggerItem
{
    private readonly int index;
    private readonly JavaMethodBody method;
    
    public DrawableInstruction(JavaMethodBody method, int index) : base(index)
    {
        this.method = method;
        this.index = index;
    }
    
    [BackgroundDependencyLoader]
    private void load(JvmWrapper jvm)
    {
        Icon = method.Code[index].Opcode.GetIcon();
        Text = method.PrettyPrintInstruction(index, jvm.Jvm);
    }
}
