/*
 * Highlights an area with one of three overlay boxes, chosen from its state. updateState ranks the
 * inputs: a held left button or the public Pressed flag comes first, then Focused, then hover, and
 * otherwise Idle. Each change of the private state bindable fades every box out and the chosen one
 * in. Owners set Pressed and Focused, while hover and mouse presses are handled by this drawable
 * itself.
 */
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Input.Events;
using osuTK.Input;

namespace MahoLator.Game.Graphics.Belle.Bodies;

public partial class BelleMultiFocusBody : CompositeDrawable
{
    private readonly Box pressBox;
    private readonly Box focusBox;
    private readonly Box hoverBox;

    private bool mouseHold = false;

    public readonly BindableBool Focused = new(false);
    public readonly BindableBool Pressed = new(false);
    private readonly Bindable<ItemState> state = new(ItemState.Idle);

    public BelleMultiFocusBody()
    {
        RelativeSizeAxes = Axes.Both;

        AddInternal(hoverBox = new Box
        {
            Name = "Hovered",
            RelativeSizeAxes = Axes.Both,
            Colour = BelleColors.Hover,
        });

        AddInternal(focusBox = new Box
        {
            Name = "Focused",
            RelativeSizeAxes = Axes.Both,
            Colour = ColourInfo.GradientVertical(BelleColors.SelectionDark.Opacity(0.5f), BelleColors.SelectionLight.Opacity(0.5f))
        });

        AddInternal(pressBox = new Box
        {
            Name = "Pressed",
            RelativeSizeAxes = Axes.Both,
            Colour = BelleColors.Selection,
        });
    }

    protected override void LoadComplete()
    {
        // All boxes start hidden so nothing flashes before the first state is applied.
        pressBox.FadeOut(0);
        focusBox.FadeOut(0);
        hoverBox.FadeOut(0);

        base.LoadComplete();

        state.ValueChanged += e =>
        {
            pressBox.FadeOut(200, Easing.OutQuint);
            focusBox.FadeOut(200, Easing.OutQuint);
            hoverBox.FadeOut(200, Easing.OutQuint);

            Box target = e.NewValue switch
            {
                ItemState.Hovered => hoverBox,
                ItemState.Focused => focusBox,
                ItemState.Triggered => pressBox,
                _ => null,
            };

            // Clearing transforms cancels the fade-out queued just above on the same box, so the
            // target fades in from its current alpha. Idle maps to null and leaves every box
            // fading out.
            target?.ClearTransforms();
            target?.FadeIn(200, Easing.OutQuint);
        };
        Focused.ValueChanged += _ => updateState();
        Pressed.ValueChanged += _ => updateState();
        // Applies the current inputs once; if they still give Idle, the bindable value does not
        // change and the boxes simply stay hidden.
        updateState();
    }

    private void updateState()
    {
        // For example, an item that is both focused and hovered shows the focus box, since Focused
        // is checked before IsHovered.
        if (mouseHold || Pressed.Value)
            state.Value = ItemState.Triggered;
        else if (Focused.Value)
            state.Value = ItemState.Focused;
        else if (IsHovered)
            state.Value = ItemState.Hovered;
        else
            state.Value = ItemState.Idle;
    }

    protected override bool OnHover(HoverEvent e)
    {
        updateState();
        return false;
    }

    protected override void OnHoverLost(HoverLostEvent e) => updateState();

    protected override bool OnMouseDown(MouseDownEvent e)
    {
        if (e.Button != MouseButton.Left)
            return false;

        mouseHold = true;
        updateState();
        return false;
    }

    protected override void OnMouseUp(MouseUpEvent e)
    {
        // Any button release clears the hold, though only a left press sets it.
        mouseHold = false;
        updateState();
    }
}
