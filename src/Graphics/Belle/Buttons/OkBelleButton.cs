/*
 * A button triggered by the Confirm action that shows no key hint.
 */
using osuTK;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Input;

namespace MahoLator.Game.Graphics.Belle.Buttons;

public partial class OkBelleButton : BindingBelleButton<GlobalAction>
{
	public OkBelleButton() :
		base(GlobalAction.Confirm)
	{ }

	protected override bool ShowBinding => false;
}
