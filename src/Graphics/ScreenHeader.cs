/*
 * Draws a 70-unit-high app bar with the app title, the current screen's name, fixed back and
 * import buttons on the left, and a right-aligned row that receives any buttons added as children.
 * It can also be driven by keyboard: Menu gives it focus, MovePrev and MoveNext cycle a selection
 * through back, import and the row, and Confirm presses the selected button on key down and runs
 * its action on release. Each frame the screen name is narrowed to the space left over, and the
 * title is shortened when that space is small.
 */
using System;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Input;
using MahoLator.Game.Ui;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using osu.Framework.Localisation;
using osu.Framework.Screens;
using osuTK;

namespace MahoLator.Game.Graphics;

[Cached]
public sealed partial class ScreenHeader : Container<BelleAppBarButton>, IKeyBindingHandler<GlobalAction>, IHasText
{
	protected override Container<BelleAppBarButton> Content { get; }

	/// <summary>
	/// Selection index: -2 is the back button, -1 is import, and 0 to Content.Count - 1 are the row
	/// buttons, matching their left-to-right order on screen.
	/// </summary>
	private int selectedButton = 0;

	private readonly BelleAppBarButton backBtn;
	private readonly BelleAppBarButton importBtn;

	private readonly SpriteText screenNameText;
	private readonly SpriteText maholatorText;

	private const float screen_name_x = 130;

	[Resolved]
	private IDialogContainer dialogContainer { get; set; }
	[Resolved]
	private IToastsContainer toastsContainer { get; set; }
	[Resolved]
	private IScreenWithHeader screen { get; set; }

	public ScreenHeader(Action backButton = null)
	{
		Content = new FillFlowContainer<BelleAppBarButton>
		{
			Origin = Anchor.CentreRight,
			Anchor = Anchor.CentreRight,
			Direction = FillDirection.Horizontal,
			AutoSizeAxes = Axes.X,
			Height = 50,
			Spacing = new Vector2(10),
			X = -10
		};

		RelativeSizeAxes = Axes.X;
		Height = 70;
		InternalChildren =
		[
			new BelleBarBody
			{
				RelativeSizeAxes = Axes.Both
			},
			maholatorText = new SpriteText
			{
				Text = "MahoLator",
				Font = BelleFonts.BoldNokiaSans.With(size: 40),
				X = screen_name_x,
				Y = 5,
			},
			screenNameText = new SpriteText
			{
				Truncate = true,
				Font = BelleFonts.LightNokiaSans.With(size: 20),
				X = screen_name_x,
				Y = 45,
			},
		];

		// Without a supplied action, going back exits the screen resolved from the dependency
		// tree.
		backButton ??= () => screen.Exit();
		AddInternal(backBtn = new BelleAppBarButtonWithBind<GlobalAction>(GlobalAction.Return)
		{
			Icon = FontAwesome.Solid.ChevronCircleLeft,
			Text = "Return back",
			Action = backButton,
			X = 10,
			Y = 10,
			TooltipAnchor = Anchor.TopLeft,
		});
		AddInternal(importBtn = new BelleAppBarButtonWithBind<GlobalAction>(GlobalAction.Import)
		{
			Icon = FontAwesome.Solid.PlusCircle,
			Text = "Import a file",
			X = 70,
			Y = 10,
			Action = tryImport,
			TooltipAnchor = Anchor.TopLeft,
		});

		AddInternal(Content);
	}

	protected override void Update()
	{
		base.Update();

		// Space between the title column and the button row, with a 20-unit margin on each side;
		// for example, a 500-wide header with a 200-wide row leaves 500 - 130 - 20 - 200 - 20 =
		// 130, which is under 140 and switches the title to "ML".
		var maxWidth = DrawWidth - screen_name_x - 20 - Content.DrawWidth - 20;
		screenNameText.Width = maxWidth;
		maholatorText.Text = maxWidth < 140 ? "ML" : "MahoLator";
	}

	public override bool AcceptsFocus => true;
	protected override void OnFocus(FocusEvent e)
	{
		// Focus starts on the first row button, or on import when the row is empty.
		selectedButton = Content.Count == 0 ? -1 : 0;
		deselectAllButtons();
		getBtn(selectedButton)?.TriggerSelect();
	}
	protected override void OnFocusLost(FocusLostEvent e) => deselectAllButtons();

	protected override bool OnHover(HoverEvent e) => false;

	private BelleAppBarButton? getBtn(int index)
	{
		// Any index past the row, or below -2, yields null, so callers must allow for no button.
		if (index >= Content.Count) return null;
		if (index >= 0) return Content[index];
		if (index == -1) return importBtn;
		if (index == -2) return backBtn;
		return null;
	}

	private void deselectAllButtons()
	{
		foreach (var b in Content)
		{
			b.Selected = false;
			b.Pressed = false;
		}
		backBtn.Selected = false;
		backBtn.Pressed = false;
		importBtn.Selected = false;
		importBtn.Pressed = false;
	}

	private bool selectLeft()
	{
		deselectAllButtons();
		// Moving left from back (-2) wraps to the last row button; with an empty row that is -1,
		// so only back and import alternate.
		selectedButton--;
		if (selectedButton < -2)
			selectedButton = Content.Count - 1;
		getBtn(selectedButton)?.TriggerSelect();
		return true;
	}
	private bool selectRight()
	{
		deselectAllButtons();
		selectedButton++;
		// Moving right past the last row button wraps to back (-2).
		if (selectedButton >= Content.Count)
			selectedButton = -2;
		getBtn(selectedButton)?.TriggerSelect();
		return true;
	}

	private void pressSelected()
	{
		var btn = getBtn(selectedButton);
		if (btn != null)
		{
			btn.Pressed = false;
			// Focus is released before the action runs, so the header leaves navigation mode
			// whatever the action does.
			GetContainingInputManager().ChangeFocus(null);
			btn.Action?.Invoke();
		}
	}

	public bool OnPressed(KeyBindingPressEvent<GlobalAction> e)
	{
		// While unfocused only Menu is handled, and it takes focus; every other action returns
		// false and passes on.
		if (!HasFocus)
		{
			if (e.Action == GlobalAction.Menu)
			{
				GetContainingInputManager().ChangeFocus(this);
				return true;
			}
		}
		else
		{
			if (e.Action is GlobalAction.Return or GlobalAction.Menu)
			{
				GetContainingInputManager().ChangeFocus(null);
				return true;
			}
			else if (e.Action == GlobalAction.MovePrev)
				return selectLeft();
			else if (e.Action == GlobalAction.MoveNext)
				return selectRight();
			else if (e.Action == GlobalAction.Confirm)
			{
				var btn = getBtn(selectedButton);
				if (btn != null)
					btn.Pressed = true;
				return true;
			}
		}
		return false;
	}

	public void OnReleased(KeyBindingReleaseEvent<GlobalAction> e)
	{
		if (HasFocus)
		{
			if (e.Action == GlobalAction.Confirm)
				pressSelected();
		}
	}

	private void tryImport()
	{
		var handlers = screen.GetImportHandlers();
		// With no handlers an info toast is shown instead of opening the import dialog.
		if (handlers.Length == 0)
		{
			toastsContainer?.Push(ToastType.Info, "This screen can't import any files.");
			return;
		}

		dialogContainer?.PushImport(handlers);
	}
	public LocalisableString Text
	{
		get => screenNameText.Text;
		set => screenNameText.Text = value;
	}
}
