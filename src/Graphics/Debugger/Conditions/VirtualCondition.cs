using MahoTrans.Runtime;
using MahoTrans.Runtime.Types;

namespace MahoLator.Game.Graphics.Debugger.Conditions;

/// <summary>
/// Pauses when a thread is inside a method of any class with this name and signature, as a
/// virtual call may land in any override.
/// </summary>
public class VirtualCondition(NameDescriptor descriptor) : IPauseCondition
{
    public bool MustPause(Frame frame) => frame.Method.Descriptor == descriptor;

    public override string ToString() => $"Entered any {descriptor}";
}
