// Stand-in for the engine's SpriteText: holds text and font, and estimates its size from the text length and font size (no glyphs are drawn).
using osu.Framework.Bindables;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Localisation;
using osuTK;

namespace osu.Framework.Graphics.Sprites;

public partial class SpriteText : Drawable, IHasText, IHasCurrentValue<string>
{
    /// <summary>Estimated advance of one character, as a fraction of the font size.</summary>
    private const float char_width = 0.5f;

    private readonly BindableWithCurrent<string> current = new(string.Empty);
    private LocalisableString text;
    private FontUsage font = FontUsage.Default;
    private bool allowMultiline = true;
    private Axes explicitAxes;

    public SpriteText()
    {
        current.BindValueChanged(e => Text = e.NewValue ?? string.Empty);
    }

    public Bindable<string> Current
    {
        get => current.Current;
        set => current.Current = value;
    }

    public LocalisableString Text
    {
        get => text;
        set
        {
            text = value;
            Invalidate();
        }
    }

    public FontUsage Font
    {
        get => font;
        set
        {
            font = value;
            Invalidate();
        }
    }

    public bool AllowMultiline
    {
        get => allowMultiline;
        set
        {
            allowMultiline = value;
            Invalidate();
        }
    }

    /// <summary>Cut the text to the width it is given (nothing to cut without glyphs).</summary>
    public bool Truncate { get; set; }

    // Axes that are neither relative nor set by hand take the estimated size of the text.
    public override Vector2 Size
    {
        get => new Vector2(Width, Height);
        set
        {
            base.Size = value;
            explicitAxes = Axes.Both;
        }
    }

    public override float Width
    {
        get => isAuto(Axes.X) ? estimate().X : base.Width;
        set
        {
            base.Width = value;
            explicitAxes |= Axes.X;
        }
    }

    public override float Height
    {
        get => isAuto(Axes.Y) ? estimate().Y : base.Height;
        set
        {
            base.Height = value;
            explicitAxes |= Axes.Y;
        }
    }

    private bool isAuto(Axes axis) => ((explicitAxes | RelativeSizeAxes) & axis) == 0;

    private Vector2 estimate()
    {
        string s = text.ToString() ?? string.Empty;
        string[] lines = allowMultiline ? s.Split('\n') : [s.Replace('\n', ' ')];
        return new Vector2(lines.Max(l => l.Length) * font.Size * char_width, lines.Length * font.Size);
    }
}
