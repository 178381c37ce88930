/*
 * List navigation contract: a bindable selected index, the item count, and selection by drawable.
 */
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Bodies;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Input.Bindings;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Lists;

public interface INavigableList
{
    /// <summary>
    /// A BindableInt lets observers react to index changes. Keeping it within Count is left to
    /// implementations.
    /// </summary>
    BindableInt SelectedItem { get; }
    int Count { get; }

    void Select(Drawable item);
}
