/*
 * Fills the right side of the runner's menu bar with a fixed set of control buttons and toggles,
 * in the order given, and only then calls the base class's AddCommonStateIcons.
 */
using MahoLator.Game.Ui.Runner.Components;
using osu.Framework.Allocation;
using osu.Framework.Graphics;

namespace MahoLator.Game.Ui.Runner;

public partial class DefaultRunnerMenuBar : RunnerMenuBarBase
{
    [BackgroundDependencyLoader]
    private void load()
    {

        RightFlow.Children = new Drawable[]
        {
            new ToggleUiButton(),
            new UiSettingsButton(),
            new DisplayConfigButton(),
            new TakeSnapshotButton(),
            new LoadSnapshotButton(),
            new TakeScreenshotButton(),
            new PauseMIDletToggle(),
            new ExitMIDletButton(),
            new PauseJvmToggle(),
            new KillButton(),
        };

        AddCommonStateIcons();
    }
}
