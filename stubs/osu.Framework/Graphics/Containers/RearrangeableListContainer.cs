// Stand-in for the engine's RearrangeableListContainer: a scrolling list of drawables that mirrors a BindableList and reorders it on drag.
using System.Collections.Specialized;
using osu.Framework.Bindables;
using osu.Framework.Input.Events;
using osuTK;

namespace osu.Framework.Graphics.Containers;

public abstract partial class RearrangeableListContainer<TModel> : CompositeDrawable
    where TModel : notnull
{
    public readonly BindableList<TModel> Items = new();

    protected readonly FillFlowContainer<RearrangeableListItem<TModel>> ListContainer;
    protected readonly ScrollContainer<Drawable> ScrollContainer;

    private readonly Dictionary<TModel, RearrangeableListItem<TModel>> itemMap = new();

    protected RearrangeableListContainer()
    {
        ListContainer = CreateListFillFlowContainer();
        ListContainer.RelativeSizeAxes = Axes.X;
        ListContainer.AutoSizeAxes = Axes.Y;
        ListContainer.Direction = FillDirection.Vertical;

        InternalChild = ScrollContainer = CreateScrollContainer();
        ScrollContainer.RelativeSizeAxes = Axes.Both;
        ScrollContainer.Child = ListContainer;

        Items.BindCollectionChanged(itemsChanged, true);
    }

    protected abstract ScrollContainer<Drawable> CreateScrollContainer();

    protected virtual FillFlowContainer<RearrangeableListItem<TModel>> CreateListFillFlowContainer() => new();

    protected abstract RearrangeableListItem<TModel> CreateDrawable(TModel item);

    private void itemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (var model in itemMap.Keys.Except(Items).ToArray())
        {
            ListContainer.Remove(itemMap[model], true);
            itemMap.Remove(model);
        }

        for (int i = 0; i < Items.Count; i++)
        {
            if (!itemMap.TryGetValue(Items[i], out var drawable))
            {
                itemMap[Items[i]] = drawable = CreateDrawable(Items[i]);
                drawable.DragActive = dragged;
                ListContainer.Add(drawable);
            }

            ListContainer.SetLayoutPosition(drawable, i);
        }
    }

    /// <summary>Moves the dragged item to the index of the item under the pointer.</summary>
    private void dragged(RearrangeableListItem<TModel> item, Vector2 screenSpacePos)
    {
        // The list here never scrolls by itself; the engine's list scrolls when an item is dragged
        // close to its top or bottom edge.
        float y = ListContainer.ToLocalSpace(screenSpacePos).Y;
        int target = 0;

        for (int i = 0; i < Items.Count; i++)
        {
            var other = itemMap[Items[i]];
            if (y >= other.Y) target = i;
        }

        int from = Items.IndexOf(item.Model);
        if (from >= 0 && target != from) Items.Move(from, target);
    }
}

public abstract partial class RearrangeableListItem<TModel> : CompositeDrawable
{
    public readonly TModel Model;

    internal Action<RearrangeableListItem<TModel>, Vector2> DragActive;

    protected RearrangeableListItem(TModel item)
    {
        Model = item;
    }

    protected virtual bool IsDraggableAt(Vector2 screenSpacePos) => true;

    protected override bool OnDragStart(DragStartEvent e) => IsDraggableAt(e.ScreenSpaceMouseDownPosition);

    protected override void OnDrag(DragEvent e) => DragActive?.Invoke(this, e.ScreenSpaceMousePosition);
}

public partial class SearchContainer<T> : FillFlowContainer<T>
    where T : Drawable
{
}
