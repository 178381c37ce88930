/*
 * An app-bar button driven by one key binding. A press marks it pressed, and the release clears
 * that and runs Action, or shows a popover if Action is null and the button implements
 * IHasBellePopover. All of this is skipped while the screen header holds focus.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using MahoLator.Game.Input;

namespace MahoLator.Game.Graphics.Belle.Buttons;

public partial class BelleAppBarButtonWithBind<T>(T binding) : BelleAppBarButton, IKeyBindingHandler<T>where T : struct, Enum
{
	public readonly T Binding = binding;

	[Resolved]
	private MLKeyBindings<T>? bindingContainer { get; set; }
	[Resolved]
	private ScreenHeader? header { get; set; }

	public bool OnPressed(KeyBindingPressEvent<T> e)
	{
		if (header?.HasFocus ?? false)
			return false;

		// Key repeats are ignored, so holding the key triggers only once.
		if (e.Action.Equals(Binding) && !e.Repeat)
		{
			Pressed = true;
			return true;
		}

		return false;
	}

	public void OnReleased(KeyBindingReleaseEvent<T> e)
	{
		if (header?.HasFocus ?? false)
			return;

		if (e.Action.Equals(Binding) && Pressed)
		{
			Pressed = false;
			if (Action != null) Action(); else (this as IHasBellePopover)?.ShowPopover();
		}
	}

	public override Drawable KeybindText => bindingContainer?.GetBindings(Binding) ?? Empty();
}
