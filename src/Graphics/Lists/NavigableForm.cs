/*
 * Stacks its children vertically at full width and moves keyboard focus among the focusable
 * drawables nested in them on the MovePrev and MoveNext bindings. Each move rebuilds the candidate
 * list by a depth-first walk, hands focus to the input manager and asks the nearest enclosing
 * scroll container, if any, to scroll the target into view.
 */
using System.Collections.Generic;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;

namespace MahoLator.Game.Graphics.Lists;

public partial class NavigableForm : FillFlowContainer, IKeyBindingHandler<GlobalAction>
{
	public NavigableForm()
	{
		Direction = FillDirection.Vertical;

		RelativeSizeAxes = Axes.X;
		AutoSizeAxes = Axes.Y;
	}
	
	public bool OnPressed(KeyBindingPressEvent<GlobalAction> e)
	{
		switch (e.Action)
		{
			case GlobalAction.MovePrev:
				MoveFocus(false);
				return true;
			case GlobalAction.MoveNext:
				MoveFocus(true);
				return true;

			default:
				return false;
		}
	}

	public void OnReleased(KeyBindingReleaseEvent<GlobalAction> e)
	{
	}

	public void SetFocus(int index)
	{
		var list = getFocusableChildren();
		
		if (list.Count == 0)
			return;

		// Out-of-range indices are clamped, not rejected: with 4 items, -3 focuses the first and
		// 99 the last.
		int newIndex = System.Math.Clamp(index, 0, list.Count - 1);

		GetContainingInputManager().ChangeFocus(list[newIndex]);

		FindClosestParent<ScrollContainer<Drawable>>()?.ScrollIntoView(list[newIndex]);
	}

	public void MoveFocus(bool forward)
	{
		var list = getFocusableChildren();

		if (list.Count == 0)
			return;

		var input = GetContainingInputManager();

		var current = input.FocusedDrawable;
		int currentIndex = list.IndexOf(current);

		// If nothing in the list holds focus, the first item gets it in either direction.
		int newIndex = 0;

		if (currentIndex != -1)
		{
			// Wraps at both ends: with 5 items, back from index 0 goes to 4 and forward from 4
			// goes to 0.
			newIndex = currentIndex + (forward ? 1 : -1);
			if (newIndex < 0)
				newIndex = list.Count - 1;
			else if (newIndex >= list.Count)
				newIndex = 0;
		}

		input.ChangeFocus(list[newIndex]);
		
		FindClosestParent<ScrollContainer<Drawable>>()?.ScrollIntoView(list[newIndex]);
	}

	private List<Drawable> getFocusableChildren()
	{
		var list = new List<Drawable>();

		foreach (var c in this)
			addFocusableChildren(c, list);

		return list;
	}

	/// <summary>
	/// A drawable that is not present is skipped with its whole subtree, and one that accepts focus
	/// is added without searching its children, so focusable drawables nested inside it are never
	/// reached.
	/// </summary>
	private static void addFocusableChildren(Drawable target, List<Drawable> list)
	{
		if (!target.IsPresent)
			return;

		if (target.AcceptsFocus)
		{
			list.Add(target);
			return;
		}

		if (target is not IContainerEnumerable<Drawable> container)
			return;

		foreach (var c in container.Children)
			addFocusableChildren(c, list);
	}

	protected override bool ForceNewRow(Drawable child) => child is TextFlowContainer.NewLineContainer;
}
