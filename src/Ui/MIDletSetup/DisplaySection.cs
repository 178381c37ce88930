/*
 * Builds the display and graphics part of a MIDlet setup form in two side-by-side panels. The left
 * panel holds display behaviour, screen size, scale and softkey panel height. The right panel
 * holds font choice, font sizes and graphics handling. Each control is handed a bindable from the
 * MIDlet record passed into load as its current value. The behaviour choice is mirrored in a local
 * bindable, and LoadComplete watches it to switch between the fixed-size row and the scale gauge
 * with its warning.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Fields;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Models;
using MahoTrans.Runtime.Config;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osuTK;

namespace MahoLator.Game.Ui.MIDletSetup;

public sealed partial class DisplaySection : Container<BelleSection>
{
    [BackgroundDependencyLoader]
    private void load(DatabasedMIDletInfo midlet)
    {
        // The local copy is bound before the radio group is created. This way, both the group's
        // bound copy and the visibility switch follow the MIDlet's stored choice.
        behaviour.BindTo(midlet.DisplayBehaviour);

        RelativeSizeAxes = Axes.X;
        AutoSizeAxes = Axes.Y;

        // sizeField, scaleField and warningText are assigned inside this initializer. Load always
        // runs before LoadComplete, so they are set by the time behaviourChanged first reads them.
        InternalChild = new BelleSection
        {
            Text = "Display and graphics",
            Child = new InlineTwoPanelsContainer
            {
                LeftChildren = new Drawable[]
                {
                    new BelleRadioGroup<DisplayBehaviour>(behaviour.GetBoundCopy(), false)
                    {
                        // The group gets a bound copy, so its value stays in sync with behaviour
                        // without receiving the same instance that LoadComplete subscribes to.
                        Label = "Display behaviour",
                    },
                    warningText = new TextFlowContainer
                    {
                        RelativeSizeAxes = Axes.X,
                        AutoSizeAxes = Axes.Y,
                        Text = "Most games, released by large studios, were made for specific display sizes and won't work correctly with this mode.",
                    },
                    sizeField = new BelleLabelWrapper
                    {
                        Label = "Width x Height",
                        Child = new FillFlowContainer
                        {
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Spacing = new Vector2(0f, 5f),
                            Children = new Drawable[]
                            {
                                new BelleIntegerField
                                {
                                    // Width and height edit the MIDlet's screen size bindables.
                                    // This whole row is visible only in ConstantSize mode; see
                                    // behaviourChanged.
                                    Width = 80,
                                    CurrentNumber = midlet.ScreenWidth,
                                },
                                new SpriteText
                                {
                                    Text = "x",
                                    Margin = new MarginPadding
                                    {
                                        Vertical = 6,
                                        Horizontal = 10,
                                    },
                                },
                                new BelleIntegerField
                                {
                                    Width = 80,
                                    CurrentNumber = midlet.ScreenHeight,
                                },
                                new BelleButtonTabbableWrapper("Swap", () =>
                                {
                                    // Both values are read before either one is written, because
                                    // the first write would otherwise overwrite the width needed
                                    // for the second. For example, 240 x 320 becomes 320 x 240.
                                    // Between the two writes, both briefly hold the old height,
                                    // and each write raises its own change event.
                                    int w = midlet.ScreenWidth.Value;
                                    int h = midlet.ScreenHeight.Value;

                                    midlet.ScreenWidth.Value = h;
                                    midlet.ScreenHeight.Value = w;
                                })
                                {
                                    Width = 80,
                                    Height = 32,
                                    Margin = new MarginPadding
                                    {
                                        Left = 10,
                                    },
                                },
                                new BelleButtonTabbableWrapper(new PresetButton { Text = "Presets" })
                                {
                                    // The presets button gets its menu from
                                    // PresetButton.GetPopover, which is shown as a popover.
                                    Width = 110,
                                    Height = 32,
                                },
                            },
                        },
                    },
                    scaleField = new BelleFloatGauge(-1)
                    {
                        Label = "Scale",
                        Current = midlet.DisplayScale,
                    },
                    new BelleLabelWrapper
                    {
                        Label = "Softkeys panel height",
                        Child = new BelleIntegerField
                        {
                            Width = 200,
                            CurrentNumber = midlet.SoftKeysPanelHeight,
                        },
                    },
                },
                RightChildren = new Drawable[]
                {
                    new BelleRadioGroup<LcduiFont>(midlet.Font.GetBoundCopy(), false)
                    {
                        // The font radio group also works on a bound copy of the MIDlet's Font
                        // bindable, not on the original instance.
                        Label = "Font",
                    },
                    new BelleLabelWrapper
                    {
                        Label = "Font sizes (large/medium/small)",
                        Child = new FillFlowContainer
                        {
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Spacing = new Vector2(10f),
                            Children = new Drawable[]
                            {
                                new BelleIntegerField
                                {
                                    Width = 80,
                                    CurrentNumber = midlet.FontSizeLarge,
                                },
                                new BelleIntegerField
                                {
                                    Width = 80,
                                    CurrentNumber = midlet.FontSizeMedium,
                                },
                                new BelleIntegerField
                                {
                                    Width = 80,
                                    CurrentNumber = midlet.FontSizeSmall,
                                },
                            },
                        },
                    },
                    new BelleLabelWrapper
                    {
                        Label = "Working with graphics objects",
                        Child = new BelleEnumDropdown<GraphicsFlow>
                        {
                            Current = midlet.GraphicsFlow,
                            Width = 400,
                        },
                    },
                },
            },
        };
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        // Immediate invocation applies the stored behaviour at once, so the right fields are shown
        // or hidden before any user interaction.
        behaviour.BindValueChanged(behaviourChanged, true);
    }

    /// <summary>
    /// Shows the size row or the scale gauge, but not both. ConstantSize shows the size row and
    /// hides the scale gauge and warning; AsNativeWindow does the opposite. Any other value hits no
    /// case and leaves visibility as it was.
    /// </summary>
    private void behaviourChanged(ValueChangedEvent<DisplayBehaviour> e)
    {
        switch (e.NewValue)
        {
            case DisplayBehaviour.ConstantSize:
                sizeField.Show();
                scaleField.Hide();
                warningText.Hide();
                break;

            case DisplayBehaviour.AsNativeWindow:
                sizeField.Hide();
                scaleField.Show();
                warningText.Show();
                break;
        }
    }

    /// <summary>
    /// Starts at ConstantSize only until load binds it to the MIDlet's DisplayBehaviour.
    /// </summary>
    private readonly Bindable<DisplayBehaviour> behaviour = new(DisplayBehaviour.ConstantSize);

    /// <summary>
    /// Assigned inside load's initializer and read by behaviourChanged. null! reflects that they
    /// are not set in the constructor.
    /// </summary>
    private BelleLabelWrapper sizeField = null!;
    private BelleFloatGauge scaleField = null!;
    private TextFlowContainer warningText = null!;

    private partial class PresetButton : BelleButton, IHasBellePopover
    {
        /// <summary>
        /// Each call returns a new popover holding a new PresetsMenu instance.
        /// </summary>
        public BellePopover GetPopover()
        {
            return new BellePopover
            {
                Child = new PresetsMenu(),
            };
        }
    }
}
