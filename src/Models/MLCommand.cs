using Command = javax.microedition.lcdui.Command;
using MahoTrans.Runtime;

namespace MahoLator.Game.Models;

/// <summary>
/// A copy of a Java Command, read on the JVM thread so the UI never touches the heap. Kept in
/// displayable snapshots as JSON.
/// </summary>
public class MLCommand
{
    public Reference Model;
    public string Label = string.Empty;

    /// <summary>
    /// MIDP type, 1..8 = SCREEN, BACK, CANCEL, OK, HELP, STOP, EXIT, ITEM.
    /// </summary>
    public int CommandType;

    public int Priority;

    public static MLCommand[] Convert(List<Reference> commands) => commands.Select(x => Convert(x)!).ToArray();

    public static MLCommand? Convert(Reference command)
    {
        if (command.IsNull)
            return null;

        var jvm = JvmContext.Jvm;
        var model = jvm.Resolve<Command>(command);
        return new MLCommand
        {
            Model = command,
            Label = jvm.ResolveStringOrNull(model.Label) ?? string.Empty,
            CommandType = model.Type,
            Priority = model.Priority,
        };
    }
}
