/*
 * A base list item that adds a highlight body and drives it from navigation state. The body's
 * focus follows the item's selection, and its pressed flag follows select press and release.
 */
using osu.Framework.Graphics.Sprites;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Lists;

namespace MahoLator.Game.Graphics.Belle.Lists;

public abstract partial class BelleListItem<TModel> : NavigableItem<TModel>
{
    private readonly BelleMultiFocusBody selectBody;

    protected BelleListItem(TModel model)
        : base(model)
        => AddInternal(selectBody = new BelleMultiFocusBody());

    protected override void LoadComplete()
    {
        // The binding is made in LoadComplete, before the base call, so the body's focus tracks
        // Selected from then on.
        selectBody.Focused.BindTo(Selected);

        base.LoadComplete();
    }

    public override void SelectPressed() => selectBody.Pressed.Value = true;
    public override void SelectReleased() => selectBody.Pressed.Value = false;
}
