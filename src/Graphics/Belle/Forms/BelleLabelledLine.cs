/*
 * A labelled line whose control is a single text sprite spanning the width with multiline allowed;
 * Text reads and writes that sprite directly.
 */
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Belle.Forms;

/// <summary>
/// <see cref="BelleLabelWrapper{T}"/> with a text.
/// </summary>
public partial class BelleLabelledLine : BelleLabelWrapper<SpriteText>, IHasText
{
    public BelleLabelledLine()
        => Child = new SpriteText
        {
            RelativeSizeAxes = osu.Framework.Graphics.Axes.X,
            AllowMultiline = true,
        };

    public LocalisableString Text
    {
        get => Child.Text;
        set => Child.Text = value;
    }
}
