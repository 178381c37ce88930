/*
 * Makes a BelleButton keyboard-focusable by placing it, padded, inside a focusable base. Confirm
 * presses both the wrapper's body and the button's body, and the release restores both and runs
 * the button's Action only if focus is still held. Losing focus clears both press states.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using MahoLator.Game.Graphics.Belle.Bases;
using MahoLator.Game.Input;

namespace MahoLator.Game.Graphics.Belle.Buttons;

public partial class BelleButtonTabbableWrapper : BelleFocusableBase, IKeyBindingHandler<GlobalAction>
{
	private readonly BelleButton button;

	public BelleButtonTabbableWrapper(BelleButton button)
	{
		this.button = button;

		// The wrapper takes over the button's size settings, and then the button fills the wrapper
		// at relative size 1.
		button.AutoSizeAxes = Axes.None;
		RelativeSizeAxes = this.button.RelativeSizeAxes;
		Size = this.button.Size;

		button.RelativeSizeAxes = Axes.Both;
		this.button.Size = new(1);

		_add();
	}

	public BelleButtonTabbableWrapper(string text, Action action)
	{
		button = new BelleButton
		{
			Text = text,
			Action = action,
			RelativeSizeAxes = Axes.Both,
		};

		_add();
	}

	public BelleButtonTabbableWrapper(string text, Action<BelleButton>? action)
	{
		button = new BelleButton
		{
			Text = text,
			RelativeSizeAxes = Axes.Both,
		};
		// The closure passes the button itself to the callback; a null callback makes clicks do
		// nothing.
		button.Action = () => action?.Invoke(button);

		_add();
	}

	private void _add()
	{
		AddInternal(new Container
		{
			RelativeSizeAxes = Axes.Both,
			Child = button,
			Padding = new() { Horizontal = 4 }
		});
	}

	public bool OnPressed(KeyBindingPressEvent<GlobalAction> e)
	{
		if (!HasFocus) return false;

		if (e.Action == GlobalAction.Confirm && !e.Repeat)
		{
			Body.Pressed.Value = true;
			button.TriggerPress();
			return true;
		}

		return false;
	}

	public void OnReleased(KeyBindingReleaseEvent<GlobalAction> e)
	{
		// Only a release that follows a press handled here counts.
		if (!Body.Pressed.Value) return;

		if (e.Action == GlobalAction.Confirm)
		{
			Body.Pressed.Value = false;
			button.TriggerRelease();
			if (HasFocus) button.Action?.Invoke();
		}
	}

	protected override void OnFocusLost(FocusLostEvent e)
	{
		Body.Pressed.Value = false;
		button.TriggerRelease();
		base.OnFocusLost(e);
	}
}
