/*
 * A full-width list that sizes its height to its contents and builds one BelleDropdown item
 * drawable per value. The dropdown menu fills it with either all items or the filtered ones.
 */
using MahoLator.Game.Graphics.Lists;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osu.Framework.Platform;
using osuTK;
using osuTK.Graphics;
using osu.Framework.Allocation;
using osu.Framework.Audio.Sample;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Effects;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Input.Events;

namespace MahoLator.Game.Graphics.Belle.Options.Dropdown;

public partial class DropdownList<T> : NavigableList<T, BelleDropdown<T>.DropdownItem>
{
    public DropdownList()
    {
        RelativeSizeAxes = Axes.X;
        AutoSizeAxes = Axes.Y;
    }

    protected override BelleDropdown<T>.DropdownItem CreateDrawable(T item) => new BelleDropdown<T>.DropdownItem(item);
}
