using MahoTrans.Runtime;
using MahoTrans.Runtime.Types;

namespace MahoLator.Game.Graphics.Debugger.Conditions;

/// <summary>
/// Pauses when a thread is inside any method declared by this class.
/// </summary>
public class ClassCondition(JavaClass cls) : IPauseCondition
{
    public bool MustPause(Frame frame) => frame.Method.Class == cls;

    public override string ToString() => $"Entered any method of {cls}";
}
