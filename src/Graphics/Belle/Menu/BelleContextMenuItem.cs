/*
 * A context menu entry 30 units tall that shows the menu item's text inside 5-unit padding.
 * Triggering it runs the item's action, if there is one, and then closes the menu.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using MahoLator.Game.Graphics.Belle.Lists;
using MahoLator.Game.Models;

namespace MahoLator.Game.Graphics.Belle.Menu;

public sealed partial class BelleContextMenuItem : BelleListItem<MLMenuItem>
{
    public readonly Container TextContainer;

    /// <summary>
    /// Resolved from an ancestor at load time, so the item must be placed inside a context menu
    /// container.
    /// </summary>
    [Resolved]
    private BelleContextMenuContainer container { get; set; }

    public BelleContextMenuItem(MLMenuItem model)
        : base(model)
    {
        Height = 30;

        AddInternal(TextContainer = new Container
        {
            AutoSizeAxes = Axes.Both,
            Padding = new MarginPadding(5),
            Child = new SpriteText
            {
                Text = model.Text,
            },
        });
    }

    public override void SelectTriggered()
    {
        // The action runs before the menu closes.
        Model.Action?.Invoke();
        container.CloseMenu();
    }
}
