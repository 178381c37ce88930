/*
 * A toggle control: a bordered 16px square holding a check icon, with a text label to its right.
 * Its state lives in a BindableWithCurrent that outside code can rebind through Current. A handler
 * registered in LoadComplete animates the icon's scale on each change, and the select action flips
 * the value.
 */
using MahoLator.Game.Graphics.Belle.Bases;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Belle.Options;

public partial class BelleCheckBox : BelleClickableBase, IHasText, IHasCurrentValue<bool>
{
    /// <summary>
    /// The 16px square sits at Y = 8, so this height leaves 8px above and below it and centres the
    /// square vertically.
    /// </summary>
    public const int HEIGHT = 32;

    private readonly SpriteText text;
    private readonly Drawable check;

    /// <summary>
    /// Setting Current binds the wrapper to an outside bindable, and the change handler registered
    /// on the wrapper stays in place.
    /// </summary>
    private readonly BindableWithCurrent<bool> current = new(false);

    public BelleCheckBox() {
        Height = HEIGHT;

        AddInternal(new Container {
            Masking = true,
            MaskingSmoothness = 0.5f,
            BorderThickness = 1.6f,
            CornerRadius = 6f,
            CornerExponent = 8,
            BorderColour = Colour4.White,
            Size = new(16f),
            X = 8f,
            Y = 8f,
            Children = [
                new Box {
                    RelativeSizeAxes = Axes.Both,
                    Colour = Colour4.White,
                    Alpha = 0f,
                    AlwaysPresent = true
                },
                check = new SpriteIcon {
                    Size = new(10f),
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre,
                    Icon = FontAwesome.Solid.Check,
                    AlwaysPresent = true
                }
            ]
        });

        // The label starts at X = 32: the square ends at 8 + 16 = 24, which leaves an 8px gap.
        AddInternal(text = new SpriteText {
            X = 32,
            Y = 6
        });
    }

    protected override void LoadComplete() {
        base.LoadComplete();

        current.BindValueChanged(e => {
            if (e.NewValue) check.ScaleTo(1, 200, Easing.OutCubic);
            else check.ScaleTo(0, 200, Easing.OutExpo);
        });

        // Sets the starting scale directly, without a tween, because the handler above only runs
        // on later changes.
        check.Scale = new(current.Value ? 1 : 0);
    }

    /// <summary>
    /// Does nothing while the bindable is disabled; otherwise it inverts the value, which starts
    /// the scale animation.
    /// </summary>
    protected override void SelectAction() {
        if (!current.Disabled)
            current.Value = !current.Value;
    }

    public LocalisableString Text {
        get => text.Text;
        set => text.Text = value;
    }

    public Bindable<bool> Current {
        get => current.Current;
        set => current.Current = value;
    }
}
