/*
 * A button triggered by the Return action that shows no key hint.
 */
using osuTK;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Input;

namespace MahoLator.Game.Graphics.Belle.Buttons;

public partial class CancelBelleButton : BindingBelleButton<GlobalAction>
{
	public CancelBelleButton() :
		base(GlobalAction.Return)
	{ }

	protected override bool ShowBinding => false;
}
