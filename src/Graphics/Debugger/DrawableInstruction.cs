using MahoLator.Game.ClrHost;
using MahoTrans.Runtime;
using MahoTrans.Utils;
using osu.Framework.Allocation;

namespace MahoLator.Game.Graphics.Debugger;

/// <summary>
/// One row for the instruction at index i of a method body; the index doubles as the row number.
/// </summary>
public class DrawableInstruction : DebuggerItem
{
    private readonly int _i;
    private readonly JavaMethodBody _method;
    
    public DrawableInstruction(JavaMethodBody method, int index) : base(index)
    {
        _method = method;
        _i = index;
    }
    
    [BackgroundDependencyLoader]
    private void load(JvmWrapper jvm)
    {
        Icon = _method.Code[_i].Opcode.GetIcon();
        Text = _method.PrettyPrintInstruction(_i, jvm.Jvm);
    }
}
