/*
 * Fills Items with every value of T, so the first value becomes selected.
 */
namespace MahoLator.Game.Graphics.Belle.Options;

public partial class BelleEnumDropdown<T> : BelleDropdown<T> where T : struct, Enum
{
    public BelleEnumDropdown() {
        Items = Enum.GetValues<T>();
    }
}
