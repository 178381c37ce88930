/*
 * A labelled paragraph whose control is a flowing text container that wraps to the wrapper's width
 * and grows to fit its text.
 */
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Belle.Forms;

/// <summary>
/// <see cref="BelleLabelWrapper{T}"/> with a text.
/// </summary>
public partial class BelleLabelledText : BelleLabelWrapper<TextFlowContainer>, IHasText
{
    /// <summary>
    /// Holds the last assigned value, because the getter returns this field instead of reading back
    /// from the text container.
    /// </summary>
    private LocalisableString text;

    public BelleLabelledText()
        => Child = new TextFlowContainer
        {
            RelativeSizeAxes = osu.Framework.Graphics.Axes.X,
            AutoSizeAxes = osu.Framework.Graphics.Axes.Y,
        };

    public LocalisableString Text
    {
        get => text;
        set
        {
            text = value;
            Child.Text = value;
        }
    }
}
