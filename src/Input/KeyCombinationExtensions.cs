/*
 * Builds key combinations that pair a key with Control or Shift, as the LCDUI defaults do for
 * Shift+Enter.
 */
using osu.Framework.Input.Bindings;

namespace MahoLator.Game.Input;

public static class KeyCombinationExtensions
{
    public static KeyCombination WithCtrl(this InputKey key) => new(InputKey.Control, key);

    public static KeyCombination WithShift(this InputKey key) => new(InputKey.Shift, key);
}
