/*
 * A list item 50 units tall that shows one line of text, offset 15 units from its corner. It runs
 * an optional callback when selection is triggered.
 */
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using MahoLator.Game.Graphics.Lists;

namespace MahoLator.Game.Graphics.Belle.Lists;

public partial class BelleBasicListItem<TModel> : BelleListItem<TModel>
{
    private readonly System.Action action;

    public BelleBasicListItem(TModel model, LocalisableString text, System.Action? action = null)
        : base(model)
    {
        this.action = action;
        Height = 50;

        AddInternal(new SpriteText
        {
            X = 15,
            Y = 15,
            Text = text,
        });
    }

    public override void SelectTriggered()
    {
        // When no callback was supplied, triggering has no effect here.
        action?.Invoke();
    }
}
