/*
 * Long-integer text field parsed with long.TryParse, allowing a minus sign only when the bound
 * minimum is negative.
 */
namespace MahoLator.Game.Graphics.Belle.Fields;

public partial class BelleLongField : BelleNumberField<long>
{
    protected override bool TryParse(string str, out long val)
    {
        return long.TryParse(str, out val);
    }

    public override bool AllowNegative => CurrentNumber.MinValue < 0;
}
