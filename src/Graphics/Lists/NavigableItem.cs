/*
 * Base for a list entry that wraps a model and a Selected flag; a mouse press asks the resolved
 * list to select the entry, and a click calls the subclass's SelectTriggered.
 */
using MahoLator.Game.Graphics.Belle.Bodies;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;

namespace MahoLator.Game.Graphics.Lists;

public abstract partial class NavigableItem<TModel> : CompositeDrawable
{
	[Resolved]
	private INavigableList list { get; set; } = null!;

	public readonly TModel Model;
	public readonly BindableBool Selected = new(false);

	protected NavigableItem(TModel model)
	{
		RelativeSizeAxes = Axes.X;

		Model = model;
	}
	
	public virtual void SelectPressed()
	{
	}

	public virtual void SelectReleased()
	{
	}

	public abstract void SelectTriggered();
	
	protected override bool OnMouseDown(MouseDownEvent e)
	{
		list.Select(this);
		// Returning false lets the press propagate to other handlers.
		return false;
	}

	protected override bool OnClick(ClickEvent e)
	{
		SelectTriggered();
		return true;
	}
}
