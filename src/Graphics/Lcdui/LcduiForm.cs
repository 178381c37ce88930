/*
 * Shows a form's items as drawables in one fill flow whose order follows the item order. Assigning
 * Items reuses the item object for each Java reference already present, creates the rest through
 * LcduiItemFactory, rebuilds the flow, then calls Sort.
 */
using MahoLator.Game.Graphics.Lists;
using MahoTrans.Runtime;
using MahoTrans.Runtime.Types;
using osu.Framework.Allocation;
using osu.Framework.Extensions.ObjectExtensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace MahoLator.Game.Graphics.Lcdui;

public partial class LcduiForm : CompositeDrawable
{
    private readonly NavigableForm navigable;
    private LcduiItem[] items = Array.Empty<LcduiItem>();

    public LcduiForm()
    {
        RelativeSizeAxes = Axes.X;
        AutoSizeAxes = Axes.Y;

        navigable = new NavigableForm { Direction = FillDirection.Full };
    }

    [Resolved]
    private JvmWrapper jvm { get; set; } = null!;

    public void Sort()
    {
        // The counter runs across every drawable of every item: items with two and one drawables
        // get positions 0, 1, 2 and depths 0, -1, -2, so later drawables sit in front.
        int i = 0;
        foreach (var item in items)
        {
            foreach (var drawable in item.Drawables)
            {
                navigable.SetLayoutPosition(drawable, i);
                navigable.ChangeChildDepth(drawable, -i);
                i++;
            }
        }
    }

    public Reference[] Items
    {
        set
        {
            var existing = items.ToDictionary(x => x.JavaModel);
            var newItems = new LcduiItem[value.Length];

            for (int i = 0; i < value.Length; i++)
            {
                if (existing.TryGetValue(value[i], out var item))
                {
                    // Reused drawables are detached without disposal; because the entry is then
                    // removed, a reference listed twice gets a fresh item the second time.
                    removeItem(item);
                    newItems[i] = item;
                    existing.Remove(value[i]);
                }
                else
                    newItems[i] = LcduiItemFactory.Create(value[i], jvm.Jvm, this)!;
            }

            // Disposes what is still in the flow, which by now includes the drawables of items
            // whose reference was dropped.
            navigable.Clear(true);
            foreach (var item in newItems)
                addItem(item);

            items = newItems;
            Sort();
        }
    }

    private void addItem(LcduiItem item)
    {
        navigable.AddRange(item.Drawables);
    }

    private void removeItem(LcduiItem item)
    {
        navigable.RemoveRange(item.Drawables, false);
    }
}
