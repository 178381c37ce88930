/*
 * A button whose popover lists one checkbox per event category from the shared dictionary of
 * filter bindables. Each checkbox is bound to its category's BindableBool, so toggling it changes
 * the shared filter state directly. Its label is the category's localisable description.
 */
using MahoTrans.Abstractions;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Options;

namespace MahoLator.Game.Ui.Runner.Panels.Log;

public class FilterButton : BelleButton, IHasBellePopover
{
    [Resolved]
    private Dictionary<EventCategory, BindableBool> eventFilters { get; set; } = null!;

    /// <summary>
    /// Each call builds a new popover with fresh checkboxes.
    /// </summary>
    public BellePopover GetPopover() => new()
    {
        Child = new FillFlowContainer
        {
            AutoSizeAxes = Axes.Y,
            Width = 200,
            Direction = FillDirection.Vertical,
            ChildrenEnumerable = eventFilters.Select(x => new BelleCheckBox
            {
                RelativeSizeAxes = Axes.X,
                Current = x.Value,
                Text = x.Key.GetLocalisableDescription()
            })
        }
    };
}
