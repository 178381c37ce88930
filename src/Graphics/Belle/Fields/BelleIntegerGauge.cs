/*
 * Labelled row that pairs a 70 px integer text field with a slider bar inset 80 px. Both are bound
 * to one shared bindable, so a change in either shows in the other. Setting Current binds that
 * shared bindable to the given one, which drives both children.
 */
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.UserInterface;
using MahoLator.Game.Graphics.Belle.Forms;

namespace MahoLator.Game.Graphics.Belle.Fields;

public partial class BelleIntegerGauge : BelleLabelWrapper, IHasCurrentValue<int>
{
    private readonly BindableNumberWithCurrent<int> current = new();

    public BelleIntegerGauge()
    {
        Add(new BelleIntegerField
        {
            CurrentNumber = current,
            Width = 70,
        });

        // The 80 px inset leaves a 10 px gap after the 70 px field.
        Add
        (
            new Container
            {
                Anchor = Anchor.CentreLeft,
                Origin = Anchor.CentreLeft,
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Padding = new MarginPadding { Left = 80 },
                Child = new BelleSliderBar<int>
                {
                    RelativeSizeAxes = Axes.X,
                    Current = current
                }
            }
        );
    }

    public Bindable<int> Current
    {
        get => current.Current;
        set => current.Current = value;
    }
}
