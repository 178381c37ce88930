/*
 * Builds the emulator settings page as one scrollable form of sections, each control bound to a
 * stored setting. Controls either bind directly to config bindables or go through local bindables
 * that reshape the value, such as the wallpaper dim percentage. The sections for updates, file
 * associations and global appearance, and the wallpaper importer, appear only when a game instance
 * resolves. Bindables are fetched in load, and their display handlers are attached in
 * LoadComplete. The config is saved explicitly by several buttons, by sound font import and when
 * the screen exits.
 */
using System;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Logging;
using osu.Framework.Screens;
using MahoLator.Game.Audio;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Fields;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.IO;
using MahoLator.Game.Models;
using MahoLator.Game.Ui.Rms;

namespace MahoLator.Game.Ui.Settings;

public partial class SettingsScreen : ScreenWithHeader
{
    protected override string Title => "Emulator settings";

    private readonly NavigableForm form = new();

    private readonly BelleLabelledText background = new() { Label = "Wallpaper" };
    private readonly BelleLabelledText sf2 = new() { Label = "MIDI sound font" };

    private Bindable<string> soundFontName;
    private Bindable<string> backgroundName;
    private Bindable<float> backgroundDim;
    /// <summary>
    /// The dim is stored as a float but edited as a whole percentage, so this int mirror carries
    /// the 50–100 range the gauge shows.
    /// </summary>
    private readonly BindableInt backgroundDimInt = new(0) { MinValue = 50, MaxValue = 100 };

    /// <summary>
    /// Local scale bindable whose range and 0.25 step are applied before the value reaches the
    /// stored setting it is bound to.
    /// </summary>
    private readonly BindableFloat midletScale = new(1f) { MinValue = 0.25f, MaxValue = 10, Precision = 0.25f };
    private readonly BindableBool autoScale = new();
    /// <summary>
    /// Kept as a field so LoadComplete can hide the manual scale gauge while auto-scaling is on.
    /// </summary>
    private BelleFloatGauge scaleGauge;

    /// <summary>
    /// Optional dependency: when no game is resolved, every game-dependent section and the
    /// wallpaper importer are left out.
    /// </summary>
    [Resolved(CanBeNull = true)]
    private MahoLatorGame game { get; set; }

    [Resolved]
    private MLConfig config { get; set; }

    [Resolved]
    private MIDletManager midlets { get; set; }

    [Resolved]
    private IDialogContainer dialog { get; set; }

    [Resolved]
    private IToastsContainer toasts { get; set; }

    [BackgroundDependencyLoader]
    private void load()
    {
        soundFontName = config.GetBindable<string>(MLGlobalSetting.Sf2Name);
        backgroundName = config.GetBindable<string>(MLGlobalSetting.BackgroundName);
        backgroundDim = config.GetBindable<float>(MLGlobalSetting.BackgroundDim);

        // Converts the stored fraction to a percentage, e.g. 0.75 becomes 75; the cast truncates,
        // and out-of-range results clamp to 50–100. The handler is attached afterwards, so this
        // first assignment is not written back to the config.
        backgroundDimInt.Value = (int)(backgroundDim.Value * 100);
        backgroundDimInt.ValueChanged += e =>
        {
            // Converts back, e.g. 60 becomes 0.6f, and reloads the wallpaper so the new dim shows
            // at once.
            backgroundDim.Value = e.NewValue / 100f;
            game?.LoadBackground();
        };

        // Binds the local constrained bindables to the stored settings, so changes on either side
        // reach the other.
        config.BindWith(MLGlobalSetting.MIDletScale, midletScale);
        config.BindWith(MLGlobalSetting.AutosizeMIDlet, autoScale);

        Content.Child = new MLScrollContainer(Direction.Vertical)
        {
            RelativeSizeAxes = Axes.Both,
            Child = form
        };

        // Everything in this block needs the game instance, which is why it sits behind the null
        // check.
        if (game != null)
        {
            form.Add(new BelleSection
            {
                Text = "Updates",
                Children =
                [
                    new BelleLabelledLine
                    {
                        Label = "ML version",
                        Text = MahoLatorGameBase.Version
                    },
                    new BelleCheckBox
                    {
                        RelativeSizeAxes = Axes.X,
                        Text = "Check each launch",
                        Current = config.GetBindable<bool>(MLGlobalSetting.CheckUpdates)
                    },
                    new BelleButton
                    {
                        RelativeSizeAxes = Axes.X,
                        Height = 40,
                        Text = "Check now",
                        Action = () => game.CheckUpdates(false)
                    },
                    new BelleButton
                    {
                        RelativeSizeAxes = Axes.X,
                        Height = 40,
                        Text = "Go to download page",
                        Action = () => Host.OpenUrlExternally("https://downloads.example/ml")
                    }
                ]
            });

            var assocs = game.AssociationManager;

            // A null association manager means the platform offers no association support, so only
            // a notice is shown.
            if (assocs == null)
                form.Add(new BelleSection
                {
                    Text = "File associations",
                    Child = new SpriteText
                    {
                        Text = "Your system is not supported yet."
                    }
                });
            else
                form.Add(new BelleSection
                {
                    Text = "File associations",
                    Children =
                    [
                        new BelleButtonTabbableWrapper("Set associations", b =>
                        {
                            assocs.Install();
                            // The confirmation toast is handed the button that fired the action.
                            toasts.Confirm(b);
                        })
                        {
                            RelativeSizeAxes = Axes.X,
                            Height = 40
                        },
                        new BelleButtonTabbableWrapper("Remove associations", b =>
                        {
                            assocs.Uninstall();
                            toasts.Confirm(b);
                        })
                        {
                            RelativeSizeAxes = Axes.X,
                            Height = 40
                        }
                    ]
                });

            // The gauge gets a bound copy rather than the game's own bindable, so the gauge can be
            // unbound with this screen while the game keeps its binding.
            var scaleCopy = game.UiScale.GetBoundCopy();

            form.Add(new BelleSection
            {
                Text = "Global appearance",
                Children =
                [
                    new BelleLabelWrapper
                    {
                        Label = "UI scale",
                        Child = new BelleFloatGauge(2)
                        {
                            Current = scaleCopy
                        }
                    },
                    background,
                    new BelleButtonTabbableWrapper("Remove wallpaper", () =>
                    {
                        // An empty name is the "no wallpaper" state; the label handler in
                        // LoadComplete shows it as solid black. The value is saved before the
                        // reload.
                        backgroundName.Value = string.Empty;
                        config.Save();
                        game.LoadBackground();
                    })
                    {
                        Width = 400,
                        Height = 40
                    },
                    new SpriteText
                    {
                        Text =
                            "To set a new one, drag it here or use import menu."
                    },
                    new BelleIntegerGauge
                    {
                        Label = "Wallpaper dim, %",
                        Current = backgroundDimInt
                    }
                ]
            });
        }

        form.Add(new BelleSection
        {
            Text = "MIDlet appearance",
            Children =
            [
                new BelleLabelWrapper
                {
                    // Manual scale and auto-scale sit together because LoadComplete hides the
                    // gauge whenever the checkbox is ticked.
                    Label = "Display scaling",
                    Child = new FillFlowContainer
                    {
                        RelativeSizeAxes = Axes.X,
                        AutoSizeAxes = Axes.Y,
                        Children =
                        [
                            new BelleCheckBox
                            {
                                Text = "Automatically scale to cover available area",
                                RelativeSizeAxes = Axes.X,
                                Current = autoScale
                            },
                            scaleGauge = new BelleFloatGauge(2)
                            {
                                Current = midletScale
                            }
                        ]
                    }
                },
                new BelleLabelWrapper
                {
                    Label = "Screen background",
                    Child = new BelleCheckBox
                    {
                        RelativeSizeAxes = Axes.X,
                        Text = "Transparent",
                        Current = config.GetBindable<bool>(MLGlobalSetting.MIDletScreenTransparency)
                    }
                },
                new BelleLabelWrapper
                {
                    Label = "Commands appearance",
                    Child = new BelleEnumDropdown<CommandLook>
                    {
                        Width = 400,
                        Current = config.GetBindable<CommandLook>(MLGlobalSetting.CommandLook)
                    }
                },
                new BelleLabelWrapper
                {
                    Label = "Commands placement",
                    Child = new BelleEnumDropdown<CommandsPlacement>
                    {
                        Width = 400,
                        Current = config.GetBindable<CommandsPlacement>(MLGlobalSetting.CommandsPlacement)
                    }
                }
            ]
        });

        form.Add(new BelleSection
        {
            Text = "Audio",
            Children =
            [
                sf2,
                new BelleButtonTabbableWrapper("Use built-in sound font", () =>
                {
                    // Clearing the name selects the built-in font. The change handler in
                    // LoadComplete then relabels the field and forces the loaded soundfont out.
                    soundFontName.Value = string.Empty;
                    config.Save();
                })
                {
                    Width = 400,
                    Height = 40
                },
                new SpriteText
                {
                    Text =
                        "To set a new one, drag it here or use import menu."
                }
            ]
        });

        form.Add(new BelleSection
        {
            Text = "MIDlet runtime logs",
            Children =
            [
                new BelleCheckBox
                {
                    RelativeSizeAxes = Axes.X,
                    Text = "Save logs to file on disk",
                    Current = config.GetBindable<bool>(MLGlobalSetting.ForwardLogsToFile)
                },
                new BelleCheckBox
                {
                    RelativeSizeAxes = Axes.X,
                    Text = "Print logs to standard output (your terminal)",
                    Current = config.GetBindable<bool>(MLGlobalSetting.ForwardLogsToConsole)
                },
                new BelleCheckBox
                {
                    RelativeSizeAxes = Axes.X,
                    Text = "Print logs to CLR debugger output (useful for Visual Studio)",
                    Current = config.GetBindable<bool>(MLGlobalSetting.ForwardLogsToClrDebugger)
                }
            ]
        });

        form.Add(new BelleSection
        {
            Text = "Maintenance",
            Children =
            [
                new BelleButtonTabbableWrapper("Forget all midlets", () => dialog.PushYesNo("Forget all midlets?",
                        "MIDlets list will be cleared. All data will stay unchanged.",
                        () =>
                        {
                            // Runs only after the user confirms. It clears the in-memory list and
                            // then persists it; MIDlet data is not touched.
                            midlets.MIDletsList.Clear();
                            midlets.SaveList();
                        }))
                {
                    RelativeSizeAxes = Axes.X,
                    Height = 40
                },
                new BelleButtonTabbableWrapper("Open records explorer", () => this.Push(new RmsVendorsScreen()))
                {
                    RelativeSizeAxes = Axes.X,
                    Height = 40
                },
                new BelleButtonTabbableWrapper("Open logs folder", () => Logger.Storage.PresentExternally())
                {
                    RelativeSizeAxes = Axes.X,
                    Height = 40
                }
            ]
        });
    }

    protected override void LoadComplete()
    {
        // Handlers are attached here, after load has assigned the bindables. Running them
        // immediately fills the labels with the current values; a blank or whitespace name shows
        // the fallback text.
        backgroundName.BindValueChanged(e => background.Text =
            string.IsNullOrWhiteSpace(e.NewValue) ? "Not set (solid black)" : e.NewValue, true);
        soundFontName.BindValueChanged(e =>
        {
            sf2.Text = string.IsNullOrWhiteSpace(e.NewValue) ? "Built-in (Nokia S40v5)" : e.NewValue;
            // Runs on every change, including the immediate initial call, so opening this screen
            // also forces the loaded soundfont to unload.
            MMAPIAudioStore.UnloadSoundfontForced();
        }, true);

        // Alpha 0 hides the manual gauge while auto-scaling is on; the stored scale value is left
        // unchanged.
        autoScale.BindValueChanged(e => scaleGauge.Alpha = e.NewValue ? 0 : 1, true);

        base.LoadComplete();
    }

    public override ImportHandler[] GetImportHandlers()
    {
        var sf = new ImportHandler([".sf2"], "Sound font", ImportSf2);
        // The sound font importer is always offered, and the wallpaper importer is added in front
        // of it only when a game instance exists.
        return game == null ? ([sf]) : ([game.WallpaperImporter, sf]);
    }

    public void ImportSf2(string path)
    {
        // Writing the path into config also updates the soundFontName bindable taken from the same
        // setting, which relabels the field and unloads the current soundfont.
        config.SetValue(MLGlobalSetting.Sf2Name, path);
        config.Save();
    }

    public override bool OnExiting(ScreenExitEvent e)
    {
        // Persists settings changed through controls that do not save on their own, such as
        // checkboxes, gauges and dropdowns.
        config.Save();

        return base.OnExiting(e);
    }
}
