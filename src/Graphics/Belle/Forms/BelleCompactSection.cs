/*
 * Draws a titled section: header text, a thin horizontal rule below it and a short vertical tick
 * at the left, all in the header accent colour. Children added to the section go into a padded
 * inner container that starts below the rule. The section fills its parent by default, and
 * whenever its own sizing changes, the inner container is set to match it.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Belle.Forms;

/// <summary>
/// An expandable container with header, which content is aligned to left.
/// </summary>
public sealed partial class BelleCompactSection : Container, IHasText
{
    private readonly SpriteText header;
    private const int margin = 7;

    /// <summary>
    /// Section title.
    /// </summary>
    public LocalisableString Text
    {
        get => header.Text;
        set => header.Text = value;
    }

    /// <summary>
    /// Because Content is overridden, Add and Child put drawables here rather than beside the
    /// header and lines. The top padding of 25 keeps them clear of the rule drawn at Y 22.
    /// </summary>
    protected override Container<Drawable> Content { get; } = new Container
    {
        Padding = new MarginPadding
        {
            Top = 25,
            Bottom = 5,
        },
    };

    public BelleCompactSection()
    {
        RelativeSizeAxes = Axes.Both;

        AddInternal(header = new SpriteText
        {
            Font = BelleFonts.BoldNokiaSans,
            Colour = BelleColors.HeaderAccent,
            X = margin + 4,
        });

        AddInternal(new Container
        {
            RelativeSizeAxes = Axes.X,
            Y = 22,
            Height = 1,
            Padding = new MarginPadding
            {
                Horizontal = 5,
            },
            Child = new Box
            {
                RelativeSizeAxes = Axes.Both,
                Colour = BelleColors.HeaderAccent,
            },
        });

        AddInternal(new Box
        {
            Colour = BelleColors.HeaderAccent,
            X = 5,
            Y = 12,
            Width = 1,
            Height = 10,
        });

        AddInternal(Content);
    }

    protected override void OnSizingChanged()
    {
        base.OnSizingChanged();

        // Both axes are cleared first so that no axis is briefly relative and auto at once. Then
        // every axis the section auto-sizes is auto-sized here, and every other axis is relative;
        // for example, AutoSizeAxes = Y gives Content relative X and auto Y.
        Content.RelativeSizeAxes = Axes.None;
        Content.AutoSizeAxes = Axes.None;
        Content.RelativeSizeAxes = Axes.Both & ~AutoSizeAxes;
        Content.AutoSizeAxes = AutoSizeAxes;
    }
}
