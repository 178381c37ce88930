/*
 * Integer text field parsed with int.TryParse, allowing a minus sign only when the bound minimum
 * is negative.
 */
namespace MahoLator.Game.Graphics.Belle.Fields;

public partial class BelleIntegerField : BelleNumberField<int>
{
    protected override bool TryParse(string str, out int val)
    {
        return int.TryParse(str, out val);
    }

    public override bool AllowNegative => CurrentNumber.MinValue < 0;
}
