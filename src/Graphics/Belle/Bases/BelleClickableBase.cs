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

    public bool OnPressed(KeyBindingPressEvent<GlobalAction> e)
    {
        if (!HasFocus || e.Action != GlobalAction.Confirm)
            return false;

        if (!e.Repeat)
            Body.Pressed.Value = true;
        return true;
    }

    public void OnReleased(KeyBindingReleaseEvent<GlobalAction> e)
    {
        // A release counts only after a press seen here, so a Confirm held while focus arrived
        // does nothing.
        if (e.Action != GlobalAction.Confirm || !Body.Pressed.Value)
            return;

        Body.Pressed.Value = false;
        if (HasFocus)
            SelectAction();
    }

    protected override void OnFocusLost(FocusLostEvent e)
    {
        Body.Pressed.Value = false;
        base.OnFocusLost(e);
    }
}
