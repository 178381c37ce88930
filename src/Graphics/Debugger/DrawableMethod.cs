using MahoTrans.Runtime.Exceptions;
using MahoTrans.Runtime.Types;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Graphics.Debugger;

/// <summary>
/// A row naming a method on a thread's stack; the index is its depth.
/// </summary>
public class DrawableMethod : DebuggerItem
{
    public DrawableMethod(int index, Method method) : base(index)
    {
        Icon = method.IsNative ? nativeIcon : javaIcon;
        Text = method.ToString();
    }

    /// <summary>
    /// Java frames get the Java icon; frames of the runtime's own code get gears.
    /// </summary>
    public static IconUsage GetIconFor(IMTStackFrame frame) => frame is JavaStackFrame ? javaIcon : nativeIcon;

    private static IconUsage javaIcon => FontAwesome.Brands.Java;
    private static IconUsage nativeIcon => FontAwesome.Solid.Cogs;
}
