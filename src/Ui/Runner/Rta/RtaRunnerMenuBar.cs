/*
 * A menu bar for running in RTA mode. On load it sets five control buttons on the right, adds the
 * shared state icons, then adds a lime forward icon labelled as RTA mode on the left.
 */
using MahoLator.Game.Ui.Runner.Components;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.Runner.Rta
{
    public partial class RtaRunnerMenuBar : RunnerMenuBarBase
    {
        [BackgroundDependencyLoader]
        private void load()
        {
            RightFlow.Children =
            [
                new UiSettingsButton(),
                new PauseMIDletToggle(),
                new ExitMIDletButton(),
                new RtaResetButton(),
                new KillButton(),
            ];

            // The RTA icon is added after this call, so it comes last among the icons added here.
            AddCommonStateIcons();

            LeftFlow.Add(new StateIcon(FontAwesome.Solid.Forward, "Running in RTA mode")
            {
                Colour = Colour4.Lime,
            });
        }
    }
}
