/*
 * Builds the gamepad settings section. An enable checkbox and a deadzone gauge are bound to the
 * joystick handler's bindables in the constructor, and a gamepad-kind radio group is added in load
 * because it needs the injected MLConfig.
 */
namespace MahoLator.Game.Ui.Settings;

using MahoLator.Game.Graphics.Belle.Fields;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Input.Handlers.Joystick;

public partial class GamepadSection : BelleSection
{
    public GamepadSection(JoystickHandler handler)
    {
        Text = "Gamepad / Joystick";
        Add(new BelleCheckBox { Text = "Enable inputs from this device", RelativeSizeAxes = Axes.X, Current = handler.Enabled });
        Add(new BelleFloatGauge(3) { Label = "Deadzone threshold", Current = handler.DeadzoneThreshold });
    }

    [BackgroundDependencyLoader]
    private void load(MLConfig config)
    {
        // The radio group edits the stored GamepadKind setting directly through its bindable.
        Add(new BelleRadioGroup<GamepadKind>(config.GetBindable<GamepadKind>(MLGlobalSetting.GamepadKind)) { Label = "Gamepad kind" });
    }
}
