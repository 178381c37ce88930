/*
 * Shows the binding editor for the MIDlet keyboard layout obtained through dependency injection,
 * or a message instead of the editor when that layout is locked.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Screens;

namespace MahoLator.Game.Ui.Settings.MIDletBindings;

public partial class LayoutBindsScreen : ScreenWithHeader
{
    protected override string Title => layout.LayoutName;

    /// <summary>
    /// LayoutSetupScreen marks its Layout as cached, which is how the layout can be supplied here
    /// without a constructor argument.
    /// </summary>
    [Resolved]
    private MIDletKeyboardLayout layout { get; set; } = null!;

    [BackgroundDependencyLoader]
    private void load()
    {
        // Locked layouts get no editor; returning here leaves only the message.
        if (layout.Locked)
        {
            Content.Child = new EmptyState("This layout is read-only.", "Create a duplicate via input settings to edit it.");
            return;
        }

        Content.Child = new MLScrollContainer(Direction.Vertical)
        {
            RelativeSizeAxes = Axes.Both,
            Child = new NavigableForm
            {
                new BindingsSection<MIDletActionV2>
                (
                    "MIDlet keyboard",
                    layout
                )
            }
        };
    }
}
