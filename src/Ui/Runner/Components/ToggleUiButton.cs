/*
 * Runner bar button that toggles the runner's UI.
 */
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class ToggleUiButton : RunnerBarButton
{
    public ToggleUiButton() : base(RunnerAction.ToggleUi)
    {
        Icon = FontAwesome.Solid.Expand;

        // The lambda reads runner when it is clicked, after injection has set it, not while the
        // constructor runs.
        Action = () => runner.ToggleUi();
    }

    [Resolved]
    private RunnerScreen runner { get; set; } = null!;
}
