/*
 * An options list that spans its parent's width and grows with its items. Each menu item is shown
 * as a basic list item with its text, and its action runs when triggered.
 */
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Models;

namespace MahoLator.Game.Graphics.Belle.Lists;

public partial class BelleOptionsList : NavigableList<MLMenuItem, BelleBasicListItem<MLMenuItem>>
{
    public BelleOptionsList()
    {
        RelativeSizeAxes = osu.Framework.Graphics.Axes.X;
        AutoSizeAxes = osu.Framework.Graphics.Axes.Y;
    }

    protected override BelleBasicListItem<MLMenuItem> CreateDrawable(MLMenuItem item) => new(item, item.Text, item.Action);
}
