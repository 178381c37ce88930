/*
 * A labelled wrapper that lays out one radio button per enum value and caches the given bindable,
 * so those buttons resolve and share it.
 */
using MahoLator.Game.Graphics.Belle.Forms;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Extensions;

namespace MahoLator.Game.Graphics.Belle.Options;

public partial class BelleRadioGroup<T> : BelleTooltippedLabelledWrapper where T : struct, Enum
{
    [Cached] private readonly Bindable<T> bindable;

    public BelleRadioGroup(Bindable<T> bindable, bool horizontal = false) {
        this.bindable = bindable;

        Child = new FillFlowContainer {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            ChildrenEnumerable = Create(horizontal)
        };
    }

    public static IEnumerable<BelleRadioButton<T>> Create(bool horizontal = false) {
        var values = Enum.GetValues<T>();
        // Horizontal mode splits the row evenly; for example, 4 values give each button a width of
        // 0.25. Otherwise each button takes the full width and they stack.
        var width = horizontal ? 1.0f / values.Length : 1.0f;
        return values.Select(x => new BelleRadioButton<T>(x) {
            Text = x.GetLocalisableDescription(),
            RelativeSizeAxes = Axes.X,
            Width = width
        });
    }
}
