using MahoLator.Game.Input;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;

namespace MahoLator.Game.Graphics.Belle.Bases;

/// <summary>
/// A focusable control with one action, run by a click or by Confirm while focused. As with
/// buttons, Confirm shows the press on key down and runs the action on release.
/// </summary>
public abstract partial class BelleClickableBase : BelleFocusableBase, IKeyBindingHandler<GlobalAction>
{
    /// <summary>
    /// Empty by default, so a control can be focused and hovered without doing anything.
    /// </summary>
    protected virtual void SelectAction()
    {
    }

    protected override bool OnClick(ClickEvent e)
    {
        SelectAction();
        return true;
    }

    public bool OnPressed(KeyBindingPressEvent<GlobalAction> e) => HasFocus && e.Action == GlobalAction.Confirm && PressKey(e.Repeat);

    public void OnReleased(KeyBindingReleaseEvent<GlobalAction> e)
    {
        if (e.Action == GlobalAction.Confirm && ReleaseKey() && HasFocus)
            SelectAction();
    }

    /// <summary>
    /// Shows the press of a key that runs the action on release.
    /// </summary>
    protected bool PressKey(bool repeat)
    {
        if (!repeat)
            Body.Pressed.Value = true;
        return true;
    }

    /// <summary>
    /// A release counts only after a press seen here, so a key held while focus arrived does
    /// nothing.
    /// </summary>
    protected bool ReleaseKey()
    {
        if (!Body.Pressed.Value)
            return false;

        Body.Pressed.Value = false;
        return true;
    }

    protected override void OnFocusLost(FocusLostEvent e)
    {
        Body.Pressed.Value = false;
        base.OnFocusLost(e);
    }
}
