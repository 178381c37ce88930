/*
 * Labelled row that pairs a 70 px float text field with a slider bar placed 80 px from the left.
 * Both are bound to one shared bindable, so editing either one moves the other. Current forwards
 * to that bindable, so assigning it rebinds both children at once.
 */
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.UserInterface;
using MahoLator.Game.Graphics.Belle.Forms;

namespace MahoLator.Game.Graphics.Belle.Fields;

public partial class BelleFloatGauge : BelleLabelWrapper, IHasCurrentValue<float>
{
    private readonly BindableNumberWithCurrent<float> current = new();

    /// <summary>
    ///     Create an float slider.
    /// </summary>
    /// <param name="digitsToRound">Round to how many digits, -1 for not rounding.</param>
    public BelleFloatGauge(int digitsToRound = -1)
    {
        Add(new BelleFloatField
        {
            CurrentNumber = current,
            Width = 70,
            Digits = digitsToRound,
        });

        // The 80 px left padding leaves a 10 px gap after the 70 px field.
        Add
        (
            new Container
            {
                Anchor = Anchor.CentreLeft,
                Origin = Anchor.CentreLeft,
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Padding = new MarginPadding { Left = 80 },
                Child = new BelleSliderBar<float>
                {
                    RelativeSizeAxes = Axes.X,
                    Current = current
                }
            }
        );
    }

    public Bindable<float> Current
    {
        get => current.Current;
        set => current.Current = value;
    }
}
