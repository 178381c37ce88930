/*
 * Immutable bundle of three integer sizes, large, medium and small, paired with one LcduiFont.
 */
namespace MahoLator.Game.Models;

public readonly struct FontProperties(int large, int medium, int small, LcduiFont font)
{
    public readonly int Large = large;
    public readonly int Medium = medium;
    public readonly int Small = small;
    public readonly LcduiFont Font = font;
}
