// Stand-in for the engine's BindableList<T>: a list that raises collection events and mirrors the lists bound to it.
using System.Collections;
using System.Collections.Specialized;

namespace osu.Framework.Bindables;

/// <summary>
/// Unlike the engine's BindableList&lt;T&gt;, this one has no Disabled state, so no change is ever
/// refused, and bound lists are held by strong references rather than the weak ones the engine
/// uses.
/// </summary>
public class BindableList<T> : IList<T>, IReadOnlyList<T>, INotifyCollectionChanged
{
    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    private readonly List<T> items = new();
    private readonly List<BindableList<T>> bindings = new();

    public BindableList(IEnumerable<T>? initialItems = null)
    {
        if (initialItems != null) items.AddRange(initialItems);
    }

    public T this[int index]
    {
        get => items[index];
        set
        {
            var old = items[index];
            change(l => l[index] = value, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index), null);
        }
    }

    public int Count => items.Count;
    public bool IsReadOnly => false;

    public void Add(T item) => Insert(items.Count, item);

    public void Insert(int index, T item) =>
        change(l => l.Insert(index, item), new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index), null);

    public void AddRange(IEnumerable<T> newItems)
    {
        var list = newItems.ToList();
        if (list.Count == 0) return;
        int index = items.Count;
        change(l => l.AddRange(list), new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, list, index), null);
    }

    public bool Remove(T item)
    {
        int index = items.IndexOf(item);
        if (index < 0) return false;
        RemoveAt(index);
        return true;
    }

    public void RemoveAt(int index)
    {
        var old = items[index];
        change(l => l.RemoveAt(index), new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, old, index), null);
    }

    public void RemoveRange(int index, int count)
    {
        if (count == 0) return;
        var old = items.GetRange(index, count);
        change(l => l.RemoveRange(index, count), new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, old, index), null);
    }

    public int RemoveAll(Predicate<T> match)
    {
        var old = items.Where(x => match(x)).ToList();
        foreach (var item in old) Remove(item);
        return old.Count;
    }

    public void Clear()
    {
        if (items.Count == 0) return;
        var old = items.ToList();
        change(l => l.Clear(), new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, old, 0), null);
    }

    public void Move(int oldIndex, int newIndex)
    {
        var item = items[oldIndex];
        change(l =>
        {
            l.RemoveAt(oldIndex);
            l.Insert(newIndex, item);
        }, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex), null);
    }

    public int IndexOf(T item) => items.IndexOf(item);
    public bool Contains(T item) => items.Contains(item);
    public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
    public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void BindCollectionChanged(NotifyCollectionChangedEventHandler onChange, bool runOnceImmediately = false)
    {
        CollectionChanged += onChange;
        if (runOnceImmediately)
            onChange(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items.ToList(), 0));
    }

    public BindableList<T> BindTarget
    {
        set => BindTo(value);
    }

    /// <summary>Takes the target's items, then mirrors every later change both ways.</summary>
    public void BindTo(BindableList<T> them)
    {
        if (them == this || bindings.Contains(them)) throw new InvalidOperationException("This list is already bound to the target.");

        Clear();
        AddRange(them.items);
        bindings.Add(them);
        them.bindings.Add(this);
    }

    public BindableList<T> GetBoundCopy()
    {
        var copy = new BindableList<T>();
        copy.BindTo(this);
        return copy;
    }

    public void UnbindAll()
    {
        CollectionChanged = null;
        foreach (var b in bindings.ToArray())
        {
            b.bindings.Remove(this);
            bindings.Remove(b);
        }
    }

    private void change(Action<List<T>> mutate, NotifyCollectionChangedEventArgs args, BindableList<T>? source)
    {
        mutate(items);
        foreach (var b in bindings.ToArray())
            if (b != source) b.change(mutate, args, this);
        CollectionChanged?.Invoke(this, args);
    }
}
