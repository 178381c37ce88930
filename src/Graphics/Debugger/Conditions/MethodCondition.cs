using MahoTrans.Runtime;
using MahoTrans.Runtime.Types;

namespace MahoLator.Game.Graphics.Debugger.Conditions;

/// <summary>
/// Pauses when a thread is inside exactly this method.
/// </summary>
public class MethodCondition(Method method) : IPauseCondition
{
    public bool MustPause(Frame frame) => frame.Method == method;

    public override string ToString() => $"Entered {method}";
}
