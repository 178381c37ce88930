/*
 * One option of a radio set: a bordered square with a small centred dot, plus a label. Each button
 * holds a fixed model and a Bindable<TModel> resolved from an ancestor, such as the one
 * BelleRadioGroup caches. Every button under that ancestor shares the bindable, and the dot shows
 * on each button whose model equals its value.
 */
using MahoLator.Game.Graphics.Belle.Bases;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Belle.Options;

public partial class BelleRadioButton<TModel> : BelleClickableBase, IHasText
{
    private readonly TModel model;
    private readonly SpriteText text;
    private readonly Drawable dot;

    /// <summary>
    /// Resolved through dependency injection, so the button cannot load unless an ancestor caches a
    /// Bindable&lt;TModel&gt;.
    /// </summary>
    [Resolved]
    private Bindable<TModel> bindable { get; set; } = null!;

    public BelleRadioButton(TModel model) {
        this.model = model;

        Height = 32f;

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
                    AlwaysPresent = true,
                },
                dot = new Container {
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre,
                    Masking = true,
                    MaskingSmoothness = 0.5f,
                    BorderThickness = 1.5f,
                    CornerRadius = 2,
                    CornerExponent = 8,
                    BorderColour = Colour4.White,
                    Size = new(6f),
                    Children = [
                        new Box {
                            RelativeSizeAxes = Axes.Both,
                            Colour = Colour4.White
                        }
                    ]
                }
            ]
        });

        AddInternal(text = new SpriteText {
            X = 32,
            Y = 6
        });
    }

    protected override void LoadComplete() {
        base.LoadComplete();

        // Compares this button's own model with the new value using the default comparer, which
        // also handles null models.
        bindable.BindValueChanged(e => {
            if (EqualityComparer<TModel>.Default.Equals(model, e.NewValue))
                dot.ScaleTo(1f, 200, Easing.OutCubic);
            else dot.ScaleTo(0, 200, Easing.OutExpo);
        });

        // Sets the initial scale without animation, because the handler only reacts to later
        // changes.
        dot.Scale = new(EqualityComparer<TModel>.Default.Equals(model, bindable.Value) ? 1f : 0f);
    }

    /// <summary>
    /// Only ever assigns this button's model, so clicking a button that is already selected leaves
    /// it selected.
    /// </summary>
    protected override void SelectAction() {
        if (!bindable.Disabled)
            bindable.Value = model;
    }

    public LocalisableString Text {
        get => text.Text;
        set => text.Text = value;
    }
}
