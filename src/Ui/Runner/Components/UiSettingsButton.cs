/*
 * Runner bar button whose popover holds UiSettings while the runner's UI is visible, and otherwise
 * a prompt to show the UI again.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Buttons;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class UiSettingsButton : RunnerBarButton, IHasBellePopover
{
    public UiSettingsButton() : base(Input.RunnerAction.OpenUiConfig)
    {
        Icon = FontAwesome.Solid.Cog;
    }

    [Resolved]
    private RunnerScreen runner { get; set; } = null!;

    public BellePopover GetPopover()
    {
        // Checked each time a popover is built, so its content matches the visibility at that
        // moment.
        if (runner.UiVisible)
            return new BellePopover { Child = new UiSettings() };

        return new BellePopover
        {
            Children =
            [
                new SpriteText { Text = "UI is hidden." },
                new OkBelleButton
                {
                    Y = 25, Width = 150, Height = 40,
                    Text = "Show UI",
                    Action = () =>
                    {
                        // Because the UI is hidden here, ToggleUi shows it. The popover is then
                        // closed because its content no longer applies.
                        runner.ToggleUi();
                        this.HideBellePopover();
                    }
                }
            ]
        };
    }
}
