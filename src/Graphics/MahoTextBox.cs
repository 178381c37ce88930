/*
 * Styles a text box with a rounded black background. Its border is a gradient that is only opaque
 * at the bottom-right corner and turns solid white on focus. Typed characters fade in and drop out
 * of view when removed, the placeholder fades, and rejected input flashes the background red. The
 * nested caret is a thin blinking white bar that stretches into a half-transparent, coloured
 * highlight over a selection.
 */
using System;
using osu.Framework.Extensions.Color4Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.Transforms;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Input.Events;
using osu.Framework.Localisation;
using osuTK;
using osuTK.Graphics;

namespace MahoLator.Game.Graphics
{
    [Obsolete]
    public partial class MahoTextBox : TextBox
    {
        public const float CARET_WIDTH = 3;
        private const float caret_move_time = 60;
        private static readonly Color4 input_error_colour = Color4.Red;
        private readonly Box background;

        /// <summary>
        /// This is virtual so subclasses can change the highlight colour. It is read once when the
        /// caret is created.
        /// </summary>
        protected virtual Color4 SelectionColour => Colour4.Lime;

        public MahoTextBox()
        {
            Add(background = new Box
            {
                RelativeSizeAxes = Axes.Both,
                Depth = 1,
                Colour = Colour4.Black
            });
            Height = 30;
            TextContainer.Height = 2 / 3f;
            CornerRadius = 5;
            BorderThickness = 2;
            MaskingSmoothness = 0.5f;
            // Transparent white at three corners and opaque white at the bottom-right gives a
            // border whose colour blends toward that one corner.
            var noBorderColour = new Colour4(1f, 1, 1, 0f);
            BorderColour = new ColourInfo()
            {
                HasSingleColour = false,
                TopLeft = noBorderColour,
                TopRight = noBorderColour,
                BottomLeft = noBorderColour,
                BottomRight = Colour4.White
            };
        }

        protected override void OnFocus(FocusEvent e)
        {
            base.OnFocus(e);
            // The border colour is animated by property name. Over 200 ms the gradient blends into
            // a single opaque white, so the whole outline appears.
            this.TransformTo(nameof(BorderColour), (ColourInfo)Colour4.White, 200d);
        }

        protected override void OnFocusLost(FocusLostEvent e)
        {
            base.OnFocusLost(e);
            // This rebuilds the same gradient the constructor sets, so losing focus fades the
            // border back to its resting look.
            var noBorderColour = new Colour4(1f, 1, 1, 0f);
            var colourStruct = new ColourInfo()
            {
                HasSingleColour = false,
                TopLeft = noBorderColour,
                TopRight = noBorderColour,
                BottomLeft = noBorderColour,
                BottomRight = Colour4.White
            };
            this.TransformTo(nameof(BorderColour), colourStruct, 200d);
        }

        /// <summary>
        /// The flash goes on the background box, which is drawn behind the text because of its
        /// depth of 1.
        /// </summary>
        protected override void NotifyInputError() => background.FlashColour(input_error_colour, 200);

        /// <summary>
        /// Each character is wrapped in a FallingDownContainer so the text box's Show and Hide
        /// calls on characters use that container's animations.
        /// </summary>
        protected override Drawable GetDrawableCharacter(char c) => new FallingDownContainer
        {
            AutoSizeAxes = Axes.Both,
            Child = new SpriteText
            {
                Text = c.ToString(),
                Font = FontUsage.Default.With("Roboto", 20)
            }
        };

        /// <summary>
        /// Shifting the placeholder right by the caret width keeps its first letter clear of the
        /// caret bar.
        /// </summary>
        protected override SpriteText CreatePlaceholder() => new FadingPlaceholderText
        {
            Font = FontUsage.Default.With("Roboto", 20),
            Anchor = Anchor.CentreLeft,
            Origin = Anchor.CentreLeft,
            X = CARET_WIDTH,
            Colour = FrameworkColour.YellowGreen
        };

        protected override Caret CreateCaret() => new MahoCaret
        {
            CaretWidth = CARET_WIDTH,
            SelectionColour = SelectionColour
        };

        public partial class FallingDownContainer : Container
        {
            public override void Show()
            {
                // The fade-in goes from a fully transparent copy of the current colour back to
                // that colour over 120 ms. It animates Colour, not Alpha.
                var colour = (Color4)base.Colour;
                this.FadeColour(colour.Opacity(0)).FadeColour(colour, 120, Easing.Out);
            }

            public override void Hide()
            {
                this.FadeOut(200, Easing.Out);
                // Moving down by its own height while fading makes a removed character appear to
                // fall out of the line.
                this.MoveToY(DrawSize.Y, 200, Easing.InExpo);
            }
        }

        public partial class FadingPlaceholderText : SpriteText
        {
            public override void Show() => this.FadeIn(200);

            public override void Hide() => this.FadeOut(200);
        }

        public partial class MahoCaret : Caret
        {
            public MahoCaret()
            {
                RelativeSizeAxes = Axes.Y;
                // The width of 1 is only an initial value, because DisplayAt always resizes it.
                // The height is 90% of the parent.
                Size = new(1, 0.9f);
                // The caret starts transparent and only becomes visible once DisplayAt fades its
                // colour in.
                Colour = Color4.Transparent;
                Anchor = Anchor.CentreLeft;
                Origin = Anchor.CentreLeft;
                Masking = true;
                CornerRadius = 1;

                InternalChild = new Box
                {
                    RelativeSizeAxes = Axes.Both,
                    Colour = Color4.White
                };
            }

            public override void Hide() => this.FadeOut(200);

            public float CaretWidth { get; set; }
            public Color4 SelectionColour { get; set; }

            public override void DisplayAt(Vector2 position, float? selectionWidth)
            {
                // A selection is present. The caret starts at the position and spans the selection
                // width plus half the caret width. For a 40 px selection that is 41.5 px at 0.5
                // opacity, tinted with SelectionColour.
                if (selectionWidth != null)
                {
                    this.MoveTo(new Vector2(position.X, position.Y), caret_move_time, Easing.Out);
                    this.ResizeWidthTo(selectionWidth.Value + CaretWidth / 2, caret_move_time, Easing.Out);
                    this.FadeTo(0.5f, 200, Easing.Out)
                        .FadeColour(SelectionColour, 200, Easing.Out);
                }
                else
                {
                    // With no selection, the bar is centred on the position by shifting it left by
                    // half its width. With CARET_WIDTH of 3, that means 1.5 px left and 3 px wide.
                    this.MoveTo(new Vector2(position.X - CaretWidth / 2, position.Y), caret_move_time, Easing.Out);
                    this.ResizeWidthTo(CaretWidth, caret_move_time, Easing.Out);
                    // Each loop snaps the opacity to 0.7 and then eases it to 0.4 over 500 ms,
                    // which produces a continuous blink.
                    this.FadeColour(Color4.White, 200, Easing.Out)
                        .Loop(c => c.FadeTo(0.7f, 0).FadeTo(0.4f, 500, Easing.InOutSine));
                }
            }
        }
    }
}
