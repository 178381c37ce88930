/*
 * Styled text box with a white rounded body and a vertical-gradient border that animates between
 * unfocused and focused colours. It uses a custom caret and per-character drawables that fade in
 * when added and fall away when removed. Subclasses signal invalid input through ChangeErrorState,
 * which tints the background, while the base's own input-error hook is left empty. Key handling
 * gives up Escape and Enter unless opted in, and always gives up KeypadEnter and Tab, so those
 * keys reach other handlers.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Graphics;
using osu.Framework.Input.Events;
using osu.Framework.Extensions.Color4Extensions;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osuTK;
using osuTK.Graphics;
using osuTK.Input;

namespace MahoLator.Game.Graphics.Belle.Fields;

public partial class BelleTextField : TextBox
{
    private const float caret_move_time = 60;
    public const int HEIGHT = 32;

    /// <summary>
    /// Depth 3 draws it behind children left at the default depth.
    /// </summary>
    protected readonly Box Bg;

    public bool HandleEscapeButton { get; set; }
    public bool HandleEnterButton { get; set; }

    public BelleTextField()
    {
        unfocusedBorder = ColourInfo.GradientVertical(BelleColors.TextFieldOutline, Colour4.White);
        focusedBorder = ColourInfo.GradientVertical(BelleColors.SelectionLight, Colour4.White);

        Height = HEIGHT;

        CornerRadius = 6;
        BorderThickness = 3;
        MaskingSmoothness = 0.5f;

        BorderColour = unfocusedBorder;

        Add(Bg = new Box
        {
            RelativeSizeAxes = Axes.Both,
            Colour = Colour4.White,
            Depth = 3,
        });

        // Drops only the Y axis from relative sizing, so the text area has a fixed 20 px height
        // that matches the size-20 character font.
        TextContainer.RelativeSizeAxes &= ~Axes.Y;
        TextContainer.Height = 20;
    }

    /// <summary>
    /// Both gradients run from the outline colour at the top to white at the bottom.
    /// </summary>
    private readonly ColourInfo unfocusedBorder;
    private readonly ColourInfo focusedBorder;

    protected override float LeftRightPadding => 8;

    protected override void OnFocus(FocusEvent e)
    {
        base.OnFocus(e);
        this.TransformTo(nameof(BorderColour), focusedBorder, 200, Easing.OutQuint);
    }

    protected override void OnFocusLost(FocusLostEvent e)
    {
        base.OnFocusLost(e);
        this.TransformTo(nameof(BorderColour), unfocusedBorder, 200, Easing.OutQuint);
    }

    protected override Drawable GetDrawableCharacter(char c)
    {
        return new FallingDownContainer(c);
    }

    protected override void NotifyInputError()
    {
    }

    protected void ChangeErrorState(bool err)
    {
        if (err)
        {
            Bg.FadeColour(ColourInfo.GradientVertical(Colour4.OrangeRed, Colour4.White), 200, Easing.OutQuint);
        }
        else
        {
            Bg.FadeColour(Colour4.White, 200, Easing.OutQuint);
        }
    }

    protected override SpriteText CreatePlaceholder()
    {
        return new SpriteText
        {
            Colour = Colour4.Gray
        };
    }

    protected override Caret CreateCaret()
    {
        return new BelleCaret();
    }

    protected override bool OnKeyDown(KeyDownEvent e)
    {
        if (!HandleEscapeButton && e.Key == Key.Escape) return false;
        if (!HandleEnterButton && e.Key == Key.Enter) return false;
        // KeypadEnter and Tab are never handled here, even when HandleEnterButton is set.
        if (e.Key is Key.KeypadEnter or Key.Tab) return false;
        return base.OnKeyDown(e);
    }

    /// <summary>
    ///     A character that falls down when removed.
    /// </summary>
    public partial class FallingDownContainer : Container
    {
        public FallingDownContainer(char c)
        {
            Anchor = Anchor.CentreLeft;
            Origin = Anchor.CentreLeft;
            AutoSizeAxes = Axes.Both;
            Child = new SpriteText
            {
                Text = c.ToString(),
                Font = BelleFonts.LightNokiaSans.With(null, 20), Colour = Colour4.Black
            };
        }

        /// <summary>
        /// Jumps to transparent in the current colour, then fades back to it over 120 ms.
        /// </summary>
        public override void Show()
        {
            var colour = (Color4) Colour;
            this.FadeColour(colour.Opacity(0)).FadeColour(colour, 120, Easing.Out);
        }

        /// <summary>
        /// Over 300 ms the character fades, drops by its own height, stretches vertically to 1.2
        /// and tilts 40 degrees, and InQuint keeps the start slow and the end fast.
        /// </summary>
        public override void Hide()
        {
            this.FadeOut(300);
            this.MoveToY(DrawSize.Y, 300, Easing.InQuint);
            this.ScaleTo(new Vector2(1, 1.2f), 300, Easing.InQuint);
            this.RotateTo(40, 300, Easing.InQuint);
        }
    }
}
