/*
 * A full-width, 46-unit-high strip that scrolls its text from right to left between bracket
 * glyphs. Setting Text starts the text just past the right edge. Each frame, Update moves it left
 * by the elapsed time and sends it back to the right once it has fully left the visible area.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Belle;

public partial class BelleTicker : CompositeDrawable, IHasText
{
    private readonly SpriteText text;

    public BelleTicker()
    {
        Height = 46;
        RelativeSizeAxes = Axes.X;

        AddInternal(new Box
        {
            RelativeSizeAxes = Axes.Both,
            Colour = ColourInfo.GradientVertical(BelleColors.TickerLight, BelleColors.TickerDark)
        });

        // Height and Y are both 1/46 of the 46-unit strip, which gives a one-unit shadow line one
        // unit below the top.
        AddInternal(new Box
        {
            Colour = BelleColors.TickerShadow,
            RelativeSizeAxes = Axes.Both,
            RelativePositionAxes = Axes.Both,
            Width = 1,
            Height = 1f / 46,
            X = 0,
            Y = 1f / 46,
            EdgeSmoothness = new(0, 1)
        });

        AddInternal(new SpriteText
        {
            Font = BelleFonts.BoldNokiaSans.With(size: 16),
            Text = "[",
            Anchor = Anchor.CentreLeft,
            Origin = Anchor.CentreLeft,
            X = 2
        });

        AddInternal(new SpriteText
        {
            Font = BelleFonts.BoldNokiaSans.With(size: 16),
            Text = "]",
            Anchor = Anchor.CentreRight,
            Origin = Anchor.CentreRight,
            X = -2
        });

        // The masked 16-high container, inset 10 units at each side, clips the text so it
        // disappears inside the brackets.
        AddInternal(new Container
        {
            RelativeSizeAxes = Axes.X,
            Height = 16,
            Anchor = Anchor.Centre,
            Origin = Anchor.Centre,
            Padding = new() { Horizontal = 10 },
            Child = new Container
            {
                Masking = true,
                RelativeSizeAxes = Axes.Both,
                Child = text = new SpriteText
                {
                    Font = BelleFonts.BoldNokiaSans.With(size: 16)
                }
            }
        });
    }

    public LocalisableString Text
    {
        get => text.Text;
        set
        {
            text.Text = value;
            // DrawWidth is the full strip width, wider than the padded mask, so new text starts
            // hidden past the right edge.
            text.X = DrawWidth;
        }
    }

    protected override void Update()
    {
        // Speed is ElapsedFrameTime in ms over 10, or 100 units per second; a 16 ms frame moves it
        // 1.6 units.
        text.X -= (float)Clock.ElapsedFrameTime / 10;
        // Once the text's right end has passed the left edge, it jumps back to the right to loop.
        if (text.X < -text.Width) text.X = DrawWidth;
    }
}
