using MahoLator.Game.Graphics.Belle.Bodies;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Events;

namespace MahoLator.Game.Graphics.Belle.Bases;

/// <summary>
/// A control that keyboard navigation can focus. The body is the first child, so it draws beneath
/// whatever subclasses add and shows hover, focus and press on its own.
/// </summary>
public abstract partial class BelleFocusableBase : CompositeDrawable
{
    protected readonly BelleMultiFocusBody Body;

    protected BelleFocusableBase()
    {
        AddInternal(Body = new BelleMultiFocusBody());
    }

    public override bool AcceptsFocus => true;

    protected override void OnFocus(FocusEvent e) => Body.Focused.Value = true;

    protected override void OnFocusLost(FocusLostEvent e) => Body.Focused.Value = false;
}
