/*
 * Base for one form item backed by a Java object reference: it holds the drawables the form lays
 * out for it, and subclasses refresh them from the model through Invalidate.
 */
using MahoTrans.Runtime;
using osu.Framework.Graphics;
using osu.Framework.Threading;

namespace MahoLator.Game.Graphics.Lcdui;

public abstract class LcduiItem
{
    public readonly List<Drawable> Drawables = new();

    protected LcduiItem(Reference javaModel)
    {
        JavaModel = javaModel;
    }

    public Reference JavaModel { get; }

    /// <summary>
    /// Updates drawables with new javaModel data
    /// </summary>
    public abstract void Invalidate(JvmState jvm);

    protected void RemoveDrawables()
    {
    }

    protected void AddDrawables()
    {
    }

    public System.Action<LcduiItem>? Remover;
    public System.Action<LcduiItem>? Adder;
}
