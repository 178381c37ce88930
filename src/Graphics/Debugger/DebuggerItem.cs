/*
 * Base row for debugger lists: a 16-high line showing a zero-padded index, an icon and truncated
 * text, with the same text doubling as the tooltip. Subclasses pass the index to the constructor
 * and set Text and Icon. Highlight switches all three parts together between white light styling
 * and lime bold styling.
 */
using MahoLator.Game.Graphics.Belle;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Graphics.Debugger;

public abstract partial class DebuggerItem : CompositeDrawable, IHasTooltip, IHasText
{
    private const int height = 16;
    private const int icon_size = 12;
    private readonly SpriteText drawableText;
    private readonly SpriteIcon itemIcon;
    private readonly SpriteText indexText;

    protected DebuggerItem(int index)
    {
        RelativeSizeAxes = Axes.X;
        Height = height;

        // The index's right edge sits at x 35. The 000 format pads to three digits, so index 7
        // shows as 007, while 1234 stays 1234.
        AddInternal(indexText = new SpriteText
        {
            Font = light,
            X = 35,
            Origin = Anchor.TopRight,
            Text = $"{index:000}"
        });

        // Centred at x 45 with size 12, the icon spans 39 to 51, which leaves a gap before the
        // text column that starts at 55.
        AddInternal(itemIcon = new SpriteIcon
        {
            Size = new Vector2(icon_size),
            Anchor = Anchor.CentreLeft,
            Origin = Anchor.Centre,
            X = 45
        });

        AddInternal(new Container<SpriteText>
        {
            RelativeSizeAxes = Axes.Both,
            Padding = new MarginPadding { Left = 55 },
            Child = drawableText = new SpriteText
            {
                Font = light,
                RelativeSizeAxes = Axes.X,
                Truncate = true
            }
        });
    }

    /// <summary>
    /// Write-only; it sets colour and font on the text, the icon and the index at once so that they
    /// change together.
    /// </summary>
    public bool Highlight
    {
        set
        {
            var colour = value ? Colour4.Lime : Colour4.White;
            drawableText.Colour = itemIcon.Colour = indexText.Colour = colour;

            var font = value ? bold : light;
            drawableText.Font = indexText.Font = font;
        }
    }

    public LocalisableString Text
    {
        get => drawableText.Text;
        set => drawableText.Text = value;
    }

    public IconUsage Icon
    {
        get => itemIcon.Icon;
        set => itemIcon.Icon = value;
    }

    /// <summary>
    /// Mirrors the row text, so a line cut off by truncation can be read in full on hover.
    /// </summary>
    public LocalisableString TooltipText => drawableText.Text;

    /// <summary>
    /// Accepts positional input so that hovering is detected, which the tooltip relies on.
    /// </summary>
    public override bool HandlePositionalInput => true;

    /// <summary>
    /// The font size equals the row height of 16.
    /// </summary>
    private static FontUsage light => BelleFonts.LightNokiaSans.With(size: height);
    private static FontUsage bold => BelleFonts.BoldNokiaSans.With(size: height);
}
