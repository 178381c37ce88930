/*
 * Extension methods that pick the debugger's FontAwesome icon for a Java opcode or for a typed
 * local value.
 */
using MahoTrans.Runtime;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.ClrHost;

/// <summary>
/// Icons the debugger shows beside instructions and local variables.
/// </summary>
public static class DebuggerIcons
{
    public static IconUsage GetIcon(this JavaOpcode opcode)
    {
        // The opcode's enum name drives the text tests below, so an opcode matched by no exact arm
        // is grouped by its name.
        var name = opcode.ToString();
        // Arms are tried top to bottom and the first match wins: "invokevirtual" gets Code,
        // "areturn" gets LevelUpAlt, "lookupswitch" gets the arrow, "getfield" gets Upload,
        // "putfield" gets FileDownload.
        return opcode switch
        {
            JavaOpcode.athrow => FontAwesome.Solid.Bolt,
            JavaOpcode.@new or JavaOpcode.newarray or JavaOpcode.anewarray or JavaOpcode.multianewarray => FontAwesome.Solid.PlusCircle,
            JavaOpcode.monitorenter or JavaOpcode.monitorexit => FontAwesome.Solid.Ban,
            _ when name.StartsWith("invoke") => FontAwesome.Solid.Code,
            _ when name.EndsWith("return") => FontAwesome.Solid.LevelUpAlt,
            _ when name.StartsWith("if") || name.StartsWith("goto") || name.EndsWith("switch") || name.StartsWith("jsr") || name == "ret" => FontAwesome.Solid.LongArrowAltRight,
            _ when name.Contains("load") || name.StartsWith("get") || name.Contains("const") || name.EndsWith("push") || name.StartsWith("ldc") => FontAwesome.Solid.Upload,
            _ when name.Contains("store") || name.StartsWith("put") => FontAwesome.Solid.FileDownload,
            _ => FontAwesome.Solid.Circle,
        };
    }

    /// <summary>
    /// Only objects and booleans look at the value: an object of 0 shows Ban, any other shows Link,
    /// and a boolean shows Check when non-zero.
    /// </summary>
    public static IconUsage GetIcon(this PrimitiveType type, long value) => type switch
    {
        PrimitiveType.Object => value == 0 ? FontAwesome.Solid.Ban : FontAwesome.Solid.Link,
        PrimitiveType.Boolean => value != 0 ? FontAwesome.Solid.Check : FontAwesome.Solid.Times,
        _ => FontAwesome.Solid.DotCircle,
    };
}
