/*
 * A popover overlay that shows its children inside a styled body with a small arrow, placed
 * against an anchor point. Children added through Content end up in a padded container inside
 * Body, and Body sits beside Arrow in BoundingBoxContainer. Direct AddInternal is blocked, so that
 * hierarchy stays fixed. Setting PopoverAnchor lines the box, body and arrow up on the chosen side
 * and turns the arrow to match. While visible it takes focus and keyboard bindings, and it accepts
 * pointer input only over the body or arrow.
 */
using System;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Input;
using osu.Framework.Extensions;
using osu.Framework.Extensions.EnumExtensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using osuTK;
using osuTK.Input;

namespace MahoLator.Game.Graphics.Belle;

public partial class BellePopover : OverlayContainer, IKeyBindingHandler<GlobalAction>
{
    public Func<bool> CanClose = () => true;

    public Container BoundingBoxContainer { get; }

    protected internal Drawable Arrow { get; }
    protected internal Container Body { get; }

    protected sealed override Container<Drawable> Content { get; }

    public BellePopover()
    {
        // Content is built before the tree so it can be placed inside Body below; it sizes itself
        // to its children.
        Content = new()
        {
            AutoSizeAxes = Axes.Both
        };

        // base.AddInternal is called directly because this class's own AddInternal override always
        // throws.
        base.AddInternal(BoundingBoxContainer = new()
        {
            AutoSizeAxes = Axes.Both,
            Children =
            [
                Arrow = Drawable.Empty().With(x => x.Size = new Vector2(15)),
                Body = new()
                {
                    AutoSizeAxes = Axes.Both,
                    Children =
                    [
                        new BelleOverlayBody(),
                        Content
                    ]
                }
            ]
        });

        Content.Padding = new(10);
    }

    protected override void PopIn()
    {
        // Snapping to scale 1.2 and alpha 0 first makes every open start from the same state, even
        // mid-close, before easing to full size and opacity over 200 ms.
        this.ScaleTo(1.2f).FadeOut();

        this.ScaleTo(1, 200, Easing.OutQuint)
            .FadeIn(200, Easing.OutQuint);
    }

    protected override void PopOut()
    {
        this.ScaleTo(0.8f, 200, Easing.OutQuint)
            .FadeOut(200, Easing.OutQuint);
    }

    /// <summary>
    /// Raw key presses are not consumed here; keyboard handling goes through OnPressed's bindings
    /// instead.
    /// </summary>
    protected override bool OnKeyDown(KeyDownEvent e) => false;

    /// <summary>
    /// Return closes the popover; MovePrev/MoveNext and menus pass through, while every other global
    /// action is swallowed while it is visible.
    /// </summary>
    public bool OnPressed(KeyBindingPressEvent<GlobalAction> e)
    {
        switch (e.Action)
        {
            case GlobalAction.Return:
                this.HideBellePopover();
                return true;

            case GlobalAction.MovePrev:
            case GlobalAction.MoveNext:
            case GlobalAction.OptionsPositional:
                return false;

            default:
                return true;
        }
    }

    /// <summary>
    /// Hover and mouse moves are consumed so controls underneath do not react, and only left-button
    /// presses are taken.
    /// </summary>
    protected override bool OnHover(HoverEvent e) => true;
    protected override bool OnMouseDown(MouseDownEvent e) => e.Button == MouseButton.Left;
    protected override bool OnMouseMove(MouseMoveEvent e) => true;

    public void OnReleased(KeyBindingReleaseEvent<GlobalAction> e) { }

    /// <summary>
    /// Hit-testing is limited to Body and Arrow, so the popover ignores pointer input over the rest
    /// of its own area.
    /// </summary>
    public override bool ReceivePositionalInputAt(Vector2 screenSpacePos) =>
        Body.ReceivePositionalInputAt(screenSpacePos) ||
        Arrow.ReceivePositionalInputAt(screenSpacePos);

    /// <summary>
    /// Non-positional input, focus requests and focus acceptance are all on only while the popover
    /// is shown.
    /// </summary>
    public override bool HandleNonPositionalInput => State.Value == Visibility.Visible;

    public override bool RequestsFocus => State.Value == Visibility.Visible;
    public override bool AcceptsFocus => State.Value == Visibility.Visible;

    public Anchor PopoverAnchor
    {
        // The getter returns this drawable's own Anchor, while the setter lays out the inner
        // parts.
        get => Anchor;
        internal set
        {
            // For TopLeft, the box's top-left origin sits at the popover's bottom-right, Body and
            // Arrow sit at top-left, and the arrow turns -45 degrees.
            BoundingBoxContainer.Origin = value;
            BoundingBoxContainer.Anchor = value.Opposite();
            Body.Anchor = Body.Origin = value;
            Arrow.Anchor = value;
            Arrow.Rotation = getRotationFor(value);
            Arrow.Alpha = value != Anchor.Centre ? 1 : 0;
        }
    }

    public float Width
    {
        get => Body.Width;
        set
        {
            // An explicit width drops X auto-sizing from Body so the value is kept; Height does
            // the same for Y.
            if (Body.AutoSizeAxes.HasFlagFast(Axes.X)) Body.AutoSizeAxes &= ~Axes.X;
            Body.Width = value;
        }
    }

    public float Height
    {
        get => Body.Height;
        set
        {
            if (Body.AutoSizeAxes.HasFlagFast(Axes.Y)) Body.AutoSizeAxes &= ~Axes.Y;
            Body.Height = value;
        }
    }

    public Vector2 Size
    {
        get => Body.Size;
        set
        {
            // Going through Width and Height clears auto-sizing on both axes.
            Width = value.X;
            Height = value.Y;
        }
    }

    /// <summary>
    /// Arrow rotation in degrees; Centre and any unlisted value give 0, and at Centre the arrow is
    /// hidden anyway.
    /// </summary>
    private static float getRotationFor(Anchor anchor) =>
        anchor switch
        {
            Anchor.TopLeft => -45,
            Anchor.TopCentre => 0,
            Anchor.TopRight => 45,
            Anchor.CentreLeft => -90,
            Anchor.CentreRight => 90,
            Anchor.BottomLeft => -135,
            Anchor.BottomCentre => -180,
            Anchor.BottomRight => 135,

            _ => 0
        };

    protected sealed override void AddInternal(Drawable drawable) => throw new InvalidOperationException("Use Content instead.");
}
