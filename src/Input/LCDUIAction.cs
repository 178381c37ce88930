/*
 * LCDUI navigation, item and command slot actions numbered from 1.
 */
using osu.Framework.Input.Bindings;

namespace MahoLator.Game.Input;

public enum LCDUIAction
{
    PrevItem = 1,
    NextItem,

    ItemTrigger,
    ItemMenu,

    CommandLeft,
    CommandCenter,
    CommandRight
}
