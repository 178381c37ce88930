/*
 * Draws a rounded button face and animates it between a resting look and a pressed look. A
 * full-size background box sits under two gradient strips at the top and bottom edges, each 10% of
 * the height. An inset box then covers everything except a 1.5-unit ring, so the strips show only
 * as a thin rim. OnPress and OnRelease are public, so a caller can drive the look as well as the
 * mouse handlers here.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Input.Events;

namespace MahoLator.Game.Graphics.Belle.Bodies;

public partial class BelleButtonBody : CompositeDrawable
{
    private readonly Box body;
    private readonly Box bg;
    private readonly Box topShadow;
    private readonly Box bottomShadow;

    /// <summary>
    /// These are built once in the constructor so OnPress and OnRelease can swap between them; each
    /// fades from the edge colour at the top to fully transparent below.
    /// </summary>
    private readonly ColourInfo topShadowColor;
    private readonly ColourInfo topShadowColorPressed;

    public bool Enabled = true;

    /// <summary>
    /// When Enabled is false the body receives no positional input, so mouse presses no longer
    /// trigger the pressed look.
    /// </summary>
    public override bool HandlePositionalInput => Enabled;

    public BelleButtonBody()
    {
        topShadowColor = ColourInfo.GradientVertical(BelleColors.ButtonBorderTop, BelleColors.ButtonBorderTop.Opacity(0));
        topShadowColorPressed = ColourInfo.GradientVertical(BelleColors.ButtonBorderTopPressed, BelleColors.ButtonBorderTopPressed.Opacity(0));

        Masking = true;
        CornerRadius = 6;
        RelativeSizeAxes = Axes.Both;
        MaskingSmoothness = 0.5f;

        AddInternal(bg = new Box
        {
            Name = "Main background",
            RelativeSizeAxes = Axes.Both,
            Colour = BelleColors.ButtonBody,
        });

        // A relative height of 0.1 gives a 40-unit tall button a 4-unit strip, and only its outer
        // 1.5 units stay visible beside the inset body.
        AddInternal(topShadow = new Box
        {
            RelativeSizeAxes = Axes.Both,
            Height = 0.1f,
            Colour = topShadowColor,
        });

        AddInternal(bottomShadow = new Box
        {
            RelativeSizeAxes = Axes.Both,
            Height = 0.1f,
            Anchor = Anchor.BottomLeft,
            Origin = Anchor.BottomLeft,
            Colour = ColourInfo.GradientVertical(BelleColors.ButtonBorderBottom.Opacity(0), BelleColors.ButtonBorderBottom),
        });

        AddInternal(new Container
        {
            Name = "Body background",
            RelativeSizeAxes = Axes.Both,
            Padding = new MarginPadding(1.5f),
            Child = new Container
            {
                RelativeSizeAxes = Axes.Both,
                Masking = true,
                CornerRadius = 4,
                MaskingSmoothness = 0.5f,
                Child = body = new Box
                {
                    RelativeSizeAxes = Axes.Both,
                    Colour = BelleColors.ButtonBody,
                }
            }
        });
    }

    protected override bool OnMouseDown(MouseDownEvent e)
    {
        OnPress();
        // Returning false leaves the press unhandled, so other drawables under the pointer can
        // still act on it.
        return false;
    }

    protected override void OnMouseUp(MouseUpEvent e) => OnRelease();

    public void OnPress()
    {
        body.FadeColour(BelleColors.ButtonBodyPressed, 100, Easing.OutQuint);
        bg.FadeColour(BelleColors.ButtonBodyPressed, 100, Easing.OutQuint);
        topShadow.FadeColour(topShadowColorPressed, 100, Easing.OutQuint);
        // The bottom strip is faded out instead of recoloured; OnRelease brings it back with
        // FadeIn.
        bottomShadow.FadeOut(100, Easing.OutQuint);
    }

    public void OnRelease()
    {
        body.FadeColour(BelleColors.ButtonBody, 100, Easing.OutQuint);
        bg.FadeColour(BelleColors.ButtonBody, 100, Easing.OutQuint);
        topShadow.FadeColour(topShadowColor, 100, Easing.OutQuint);
        bottomShadow.FadeIn(100, Easing.OutQuint);
    }
}
