/*
 * Builds a dialog-style panel: a background body, a header title with a one-unit accent rule under
 * it, a padded content area and a bottom row of equally wide buttons. Because Content is
 * overridden, children added to the overlay land in the inner content container, while the chrome
 * is placed with AddInternal in back-to-front order. The Text property drives the header title,
 * and the Buttons setter wraps each button and lays out the row by relative widths.
 * OnSizingChanged copies the overlay's auto-size axes down the Body and Content path.
 */
using System.Collections.Generic;
using System.Linq;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Bodies;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Belle
{
    public partial class BelleOverlay : Container, IHasText
    {
        private readonly SpriteText header;
        private readonly Container<Container<BelleButton>> buttons;

        public const int BUTTON_HEIGHT = 50;
        public const int CONTROLS_PADDING = 6;
        public const int CONTENT_PADDING = 10;

        public const int HEADER_HEIGHT = 45;

        /// <summary>
        /// This is the target of Add and Children on the overlay; it sits inside Body and so
        /// inherits Body's padding.
        /// </summary>
        protected override Container<Drawable> Content { get; }
        protected readonly Container Body;

        public BelleOverlay()
        {
            Content = new Container
            {
                RelativeSizeAxes = Axes.Both
            };

            // Added first, so it is drawn behind every later internal child.
            AddInternal(new BelleOverlayBody());

            // With its origin at bottom-centre and Y equal to HEADER_HEIGHT, the rule's bottom
            // edge sits at 45, so the one-unit line covers 44 to 45, inset 6 on each side.
            AddInternal(new Container
            {
                Anchor = Anchor.TopCentre,
                Origin = Anchor.BottomCentre,
                RelativeSizeAxes = Axes.X,
                Y = HEADER_HEIGHT,
                Height = 1,
                Padding = new MarginPadding { Horizontal = CONTROLS_PADDING },
                Child = new Box
                {
                    RelativeSizeAxes = Axes.Both,
                    Colour = BelleColors.HeaderAccent,
                },
            });
            AddInternal(header = new SpriteText
            {
                Font = BelleFonts.BoldNokiaSans.With(size: 25),
                Colour = BelleColors.HeaderAccent,
                X = CONTENT_PADDING * 2,
                Y = 10f
            });

            // The padding leaves 55 at the top (header plus 10) and 66 at the bottom (button
            // height plus 16), so content clears both the header and the button row.
            AddInternal(Body = new Container
            {
                RelativeSizeAxes = Axes.Both,
                Padding = new MarginPadding
                {
                    Horizontal = CONTENT_PADDING * 2,
                    Top = HEADER_HEIGHT + 10,
                    Bottom = BUTTON_HEIGHT + 16
                },
                Child = Content
            });

            // The row's horizontal padding of 5, plus each button wrapper's 1, puts the outer
            // button edges 6 in, lining up with the header rule.
            AddInternal(new Container
            {
                RelativeSizeAxes = Axes.Both,
                Padding = new MarginPadding { Top = HEADER_HEIGHT },
                Children = new Drawable[]
                {
                    buttons = new Container<Container<BelleButton>>
                    {
                        Name = "Buttons",
                        RelativeSizeAxes = Axes.X,
                        Height = BUTTON_HEIGHT + CONTROLS_PADDING,
                        Padding = new MarginPadding
                        {
                            Horizontal = CONTROLS_PADDING - 1,
                            Bottom = CONTROLS_PADDING
                        },
                        Anchor = Anchor.BottomCentre,
                        Origin = Anchor.BottomCentre
                    }
                }
            });
        }

        protected override void OnSizingChanged()
        {
            base.OnSizingChanged();

            // Clearing both first means neither assignment below can briefly overlap axes the
            // other still holds. For example, with the overlay auto-sized on Y, Body and Content
            // become relative on X and auto-sized on Y.
            Body.RelativeSizeAxes = Axes.None;
            Body.AutoSizeAxes = Axes.None;
            Content.RelativeSizeAxes = Axes.None;
            Content.AutoSizeAxes = Axes.None;

            Body.RelativeSizeAxes = Axes.Both & ~AutoSizeAxes;
            Body.AutoSizeAxes = AutoSizeAxes;
            Content.RelativeSizeAxes = Axes.Both & ~AutoSizeAxes;
            Content.AutoSizeAxes = AutoSizeAxes;
        }

        public LocalisableString Text
        {
            get => header.Text;
            set => header.Text = value;
        }

        public IReadOnlyList<BelleButton> Buttons
        {
            // Each read builds a new list of the wrapped buttons.
            get => buttons.Children.Select(x => x.Child).ToList();

            set
            {
                float x = 0;
                var topLevelButtons = new List<Container<BelleButton>>();

                for (int c = 0; c < value.Count; c++)
                {
                    var topLevelButton = new Container<BelleButton>
                    {
                        Child = value[c],
                    };

                    // The button fills its wrapper, so the wrapper's size and padding decide its
                    // final bounds.
                    value[c].RelativeSizeAxes = Axes.Both;
                    topLevelButton.Padding = new MarginPadding { Horizontal = 1 };

                    topLevelButton.Height = BUTTON_HEIGHT;
                    topLevelButton.RelativeSizeAxes = Axes.X;
                    topLevelButton.RelativePositionAxes = Axes.X;

                    // Each wrapper takes an equal share of the row: with three buttons, every
                    // width is 1/3 and X is 0, 1/3 and 2/3. The one-unit side padding on
                    // neighbouring wrappers leaves a two-unit gap between buttons.
                    float width = 1f / value.Count;
                    topLevelButton.Width = width;
                    topLevelButton.X = x;

                    x += width;

                    topLevelButtons.Add(topLevelButton);
                }

                // This replaces any previous wrappers, and an empty list leaves the row empty.
                buttons.Children = topLevelButtons;
            }
        }
    }
}
