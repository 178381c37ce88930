/*
 * Turns a Java item reference into a form item; the result is nullable.
 */
using MahoTrans.Runtime;
using MahoTrans.Runtime.Types;

namespace MahoLator.Game.Graphics.Lcdui;

public static class LcduiItemFactory
{
    public static LcduiItem? Create(Reference javaModel, JvmState jvm, LcduiForm form)
    {
        return null;
    }
}
