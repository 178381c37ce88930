/*
 * A 30-unit square bar button with rounded corners that is bound to a runner action, shows its
 * tooltip at the menu bar's height and takes its text from the action's description.
 */
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Input;
using osu.Framework.Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Bindings;
using osuTK;

namespace MahoLator.Game.Ui.Runner
{
    public class RunnerBarButton : BelleAppBarButtonWithBind<RunnerAction>
    {
        public RunnerBarButton(RunnerAction binding) : base(binding)
        {
            Size = new Vector2(30f);
            CornerRadius = 10f;
            TooltipY = RunnerMenuBarBase.HEIGHT;
            Text = binding.GetLocalisableDescription();
        }
    }
}
