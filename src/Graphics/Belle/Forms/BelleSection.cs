/*
 * Lays out a titled, full-width form section that grows to the height of its children. A coloured
 * header text sits above a one-pixel accent rule. Children added to the section go into a vertical
 * flow below the rule, because Content is redirected there. Text reads and writes the header.
 */
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoTrans.Graphics;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osuTK;
using osuTK.Graphics;

namespace MahoLator.Game.Graphics.Belle.Forms;

public partial class BelleSection : Container, IHasText
{
    private readonly SpriteText header;

    /// <summary>
    /// Overriding Content sends Add calls on this container into the inner flow instead of the
    /// chrome added with AddInternal.
    /// </summary>
    protected override Container<Drawable> Content { get; }

    public BelleSection()
    {
        RelativeSizeAxes = Axes.X;
        AutoSizeAxes = Axes.Y;

        // With a BottomLeft origin at Y 45, this one-pixel rule ends at 45, just below the header
        // text, and is inset 6 units on each side.
        AddInternal(new Container
        {
            Origin = Anchor.BottomLeft,
            RelativeSizeAxes = Axes.X,
            Y = 45,
            Height = 1,
            Padding = new MarginPadding
            {
                Horizontal = 6f,
            },
            Child = new Box
            {
                RelativeSizeAxes = Axes.Both,
                Colour = BelleColors.HeaderAccent,
            },
        });

        AddInternal(header = new SpriteText
        {
            X = 20,
            Y = 10,
            Font = BelleFonts.BoldNokiaSans.With(size: 25f),
            Colour = BelleColors.HeaderAccent,
        });

        // A top padding of 55 starts the children 10 units below the rule.
        AddInternal(new Container
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Padding = new MarginPadding
            {
                Top = 55,
                Bottom = 10,
                Horizontal = 10,
            },
            Child = Content = new FillFlowContainer
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Direction = FillDirection.Vertical,
                Spacing = new Vector2(5f),
            },
        });
    }

    public LocalisableString Text
    {
        get => header.Text;
        // Passes text straight through to the header, so nothing else is stored on the section.
        set => header.Text = value;
    }
}
