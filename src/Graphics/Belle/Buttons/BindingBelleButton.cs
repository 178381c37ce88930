/*
 * A BelleButton tied to one key binding. A press shows the pressed look, and the release restores
 * it and fires a click. Unless ShowBinding is false, the bound keys are drawn at the right edge, 4
 * units in.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using MahoLator.Game.Input;

namespace MahoLator.Game.Graphics.Belle.Buttons;

public partial class BindingBelleButton<T>(T binding) : BelleButton, IKeyBindingHandler<T>where T : struct, Enum
{
	public readonly T Binding = binding;

	protected virtual bool ShowBinding => true;

	public bool OnPressed(KeyBindingPressEvent<T> e)
	{
		if (e.Action.Equals(Binding))
		{
			TriggerPress();
			return true;
		}

		return false;
	}

	public void OnReleased(KeyBindingReleaseEvent<T> e)
	{
		if (e.Action.Equals(Binding))
		{
			TriggerRelease();
			TriggerClick();
		}
	}

	[BackgroundDependencyLoader]
	private void load(MLKeyBindings<T>? bindingContainer)
	{
		if (bindingContainer == null) return;

		// The bindings drawable is added through Schedule, so it joins the button on the update
		// thread after the background load.
		if (ShowBinding)
			Schedule(() =>
			{
				var bindings = bindingContainer.GetBindings(Binding);
				bindings.Anchor = Anchor.CentreRight;
				bindings.Origin = Anchor.CentreRight;
				bindings.X = -4;
				Add(bindings);
			});
	}
}
