/*
 * Float text field that accepts any typed character, leaves validity to float.TryParse, and can
 * round the value it displays.
 */
using System;

namespace MahoLator.Game.Graphics.Belle.Fields;

public partial class BelleFloatField : BelleNumberField<float>
{
    public int Digits = -1;

    protected override bool CanAddCharacter(char c)
    {
        return true;
    }

    protected override bool TryParse(string str, out float val)
    {
        return float.TryParse(str, out val);
    }

    public override bool AllowNegative => CurrentNumber.MinValue < 0;

    protected override string Format(float val)
    {
        if (Digits < 0)
            return val.ToString();
        // Rounds half to even, so 0.125 with Digits 2 shows as 0.12.
        return Math.Round(val, Digits, MidpointRounding.ToEven).ToString();
    }
}
