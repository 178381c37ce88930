// Stand-in for the engine's TextFlowContainer: text laid out as sprite texts in a fill flow, a new row at each line break.
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace osu.Framework.Graphics.Containers;

public partial class TextFlowContainer : FillFlowContainer
{
    private readonly Action<SpriteText> defaultCreationParameters;
    private LocalisableString text;
    private Anchor textAnchor = Anchor.TopLeft;

    public TextFlowContainer(Action<SpriteText> defaultCreationParameters = null)
    {
        this.defaultCreationParameters = defaultCreationParameters;
        Direction = FillDirection.Full;
    }

    /// <summary>Where each line sits inside the flow's width.</summary>
    public Anchor TextAnchor
    {
        get => textAnchor;
        set
        {
            textAnchor = value;
            foreach (var sprite in Children.OfType<SpriteText>()) sprite.Anchor = sprite.Origin = value;
        }
    }

    public LocalisableString Text
    {
        get => text;
        set
        {
            text = value;
            Clear();
            AddText(value.ToString());
        }
    }

    /// <summary>Adds one sprite text for each line of <paramref name="line"/>, with a line break between them.</summary>
    public void AddText(string line, Action<SpriteText> creationParameters = null)
    {
        var lines = line.Split('\n');

        for (int i = 0; i < lines.Length; i++)
        {
            var sprite = new SpriteText { Text = lines[i], Anchor = TextAnchor, Origin = TextAnchor };
            defaultCreationParameters?.Invoke(sprite);
            creationParameters?.Invoke(sprite);

            // The break is one line high, so an empty line keeps its height.
            if (i > 0) Add(new NewLineContainer(false) { Height = sprite.Font.Size });
            if (lines[i].Length > 0) Add(sprite);
        }
    }

    protected override bool ForceNewRow(Drawable child) => child is NewLineContainer;

    /// <summary>A line break: the flow starts a new row here.</summary>
    public partial class NewLineContainer : Container
    {
        public NewLineContainer(bool newParagraph)
        {
        }
    }
}
