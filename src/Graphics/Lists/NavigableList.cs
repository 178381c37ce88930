/*
 * Mirrors a bindable list of models as a flow of drawables with one selected index. When the
 * collection changes, drawables are created or removed and then reordered to match Items by layout
 * position and depth. selectedChanged moves the Selected flag and wraps an out-of-range index
 * around. Key bindings move the selection, scroll the nearest ScrollContainer, and forward Confirm
 * press and release to the selected child. The context-menu properties expose the selected child.
 * Drawables are matched to models only through ModelsEqual.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Specialized;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Bindings;
using MahoLator.Game.Input;
using osu.Framework.Input.Events;
using MahoLator.Game.Models;

namespace MahoLator.Game.Graphics.Lists
{
	[Cached(typeof(INavigableList))]
	public abstract class NavigableList<TModel, TDrawable> : FillFlowContainer<TDrawable>, INavigableList, IHasMLMenu, IKeyBindingHandler<GlobalAction> where TDrawable : NavigableItem<TModel>
	{
		/// <summary>
		/// Stays null when no ScrollContainer is an ancestor, so navigation then changes the
		/// selection without scrolling.
		/// </summary>
		private Action<Drawable>? scrollTo;

		public readonly BindableList<TModel> Items = new();
		public BindableInt SelectedItem { get; } = new();

		protected abstract TDrawable CreateDrawable(TModel item);

		public IEnumerable<TModel> ItemsList
		{
			set
			{
				// Clear raises Reset and AddRange raises Add, so the drawables are rebuilt from
				// scratch.
				Items.Clear();
				Items.AddRange(value);
			}
		}

		protected override void LoadComplete()
		{
			base.LoadComplete();
			if (this.FindClosestParent<ScrollContainer<Drawable>>() is { } genericScroll)
			{
				scrollTo = d =>
				{
					genericScroll.ScrollIntoView(d);
				};
			}
			// Binding with an immediate run creates drawables for models added before load.
			Items.BindCollectionChanged(itemsChanged, true);
			SelectedItem.BindValueChanged(selectedChanged, true);
		}

		public void Select(Drawable item)
		{
			if (item is TDrawable drawable)
				Select(drawable.Model);
		}

		public void Select(TModel model)
		{
			int i = Items.IndexOf(model);
			// A model that is not in the list selects the first item.
			if (i < 0)
				i = 0;
			SelectedItem.Value = i;
		}

		private void itemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					addItems(e.NewItems!);
					sortItems();
					break;
				case NotifyCollectionChangedAction.Remove:
					removeItems(e.OldItems!);
					sortItems();
					break;
				case NotifyCollectionChangedAction.Replace:
					removeItems(e.OldItems!);
					addItems(e.NewItems!);
					sortItems();
					break;
				case NotifyCollectionChangedAction.Move:
					sortItems();
					break;
				case NotifyCollectionChangedAction.Reset:
					// Reset only clears the drawables; Clear disposes them by default.
					Clear();
					break;
			}

			if (Items.Count != 0)
			{
				// Unlike selectedChanged, this clamps instead of wrapping. For example, with 5
				// items and index 4 selected, removing one leaves 4 items and the index becomes 3.
				if (SelectedItem.Value >= Items.Count)
					SelectedItem.Value = Items.Count - 1;
				else if (SelectedItem.Value < 0)
					SelectedItem.Value = 0;

				// After an add or remove, the drawable at the selected index may be a different
				// one that was never marked, so the flags are set here without changing the index.
				for (int i = 0; i < Children.Count; i++)
					Children[i].Selected.Value = i == SelectedItem.Value;
			}
		}

		private void selectedChanged(ValueChangedEvent<int> e)
		{
			foreach (var child in Children)
				child.Selected.Value = false;

			// This wraps around: with 3 items, MovePrev from 0 gives -1, which becomes 2. The
			// reassignment fires this handler again, which then sets the flag. On an empty list,
			// the assigned value equals the current one, so nothing fires again.
			if (e.NewValue < 0)
			{
				SelectedItem.Value = Items.Count - 1;
				return;
			}

			if (e.NewValue >= Items.Count)
			{
				SelectedItem.Value = 0;
				return;
			}

			Children[e.NewValue].Selected.Value = true;
		}

		private void removeItems(IList items)
		{
			foreach (TModel item in items)
			{
				// Only the first matching drawable is removed for each old model, and it is
				// disposed.
				var drawable = Children.FirstOrDefault(x => ModelsEqual(x.Model, item));
				if (drawable is not null)
					Remove(drawable, true);
			}
		}

		private void addItems(IList items)
		{
			foreach (TModel item in items)
			{
				var drawable = CreateDrawable(item);
				Add(drawable);
			}
		}

		private void sortItems()
		{
			for (int i = 0; i < Items.Count; i++)
			{
				var model = Items[i];
				// First throws if a model has no drawable, so each model in Items must have one by
				// this point.
				var drawable = Children.First(x => ModelsEqual(x.Model, model));
				SetLayoutPosition(drawable, i);
				// Containers order children by descending depth, so a depth of -i keeps Children
				// in the same order as Items, and Children[i] elsewhere is the drawable for
				// Items[i].
				ChangeChildDepth(drawable, -i);
			}
		}

		/// <summary>
		/// Removal and sorting both use this to pair drawables with models, and subclasses can
		/// override it.
		/// </summary>
		public virtual bool ModelsEqual(TModel a, TModel b) => EqualityComparer<TModel>.Default.Equals(a, b);

		public bool OnPressed(KeyBindingPressEvent<GlobalAction> e)
		{
			if (Items.Count == 0)
				return false;

			switch (e.Action)
			{
				case GlobalAction.MovePrev:
					SelectedItem.Value--;
					// Setting the value has already wrapped the index through selectedChanged, so
					// the Children lookup stays in range.
					scrollTo?.Invoke(Children[SelectedItem.Value]);
					return true;
				case GlobalAction.MoveNext:
					SelectedItem.Value++;
					scrollTo?.Invoke(Children[SelectedItem.Value]);
					return true;
				case GlobalAction.Confirm:
					Children[SelectedItem.Value].SelectPressed();
					return true;
				default:
					return false;
			}
		}

		public void OnReleased(KeyBindingReleaseEvent<GlobalAction> e)
		{
			if (Items.Count == 0)
				return;

			if (e.Action == GlobalAction.Confirm)
			{
				// Releasing Confirm both ends the press and fires the action, in that order.
				Children[SelectedItem.Value].SelectReleased();
				Children[SelectedItem.Value].SelectTriggered();
			}
		}

		public IHasMLMenu? ContextMenuFocusTarget
		{
			get
			{
				int i = SelectedItem.Value;
				// An out-of-range index gives no target here, while ContextMenuTarget falls back
				// to the list itself.
				if (i >= Items.Count)
					return null;
				if (i < 0)
					return null;
				return Children[i] as IHasMLMenu;
			}
		}

		public MLMenuItem[]? PositionalContextMenuItems => null;

		public Drawable? ContextMenuTarget
		{
			get
			{
				int i = SelectedItem.Value;
				if (i >= Items.Count)
					return this;
				if (i < 0)
					return this;
				return Children[i];
			}
		}

		public MLMenuItem[]? NonPositionalContextMenuItems
		{
			get
			{
				int i = SelectedItem.Value;
				if (i >= Items.Count)
					return null;
				if (i < 0)
					return null;
				// The selected child's positional items become the list's non-positional items.
				return (Children[i] as IHasMLMenu)?.PositionalContextMenuItems;
			}
		}
	}
}
