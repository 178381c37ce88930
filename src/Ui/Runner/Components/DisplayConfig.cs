/*
 * Builds the display settings form for the running MIDlet, letting the user pick display
 * behaviour, enter a size, adjust scale and rotation, and force a repaint or flush. `load` creates
 * the controls and links the local bindables to the MIDlet's info and to global config.
 * `LoadComplete` then hooks change handlers, so `updateState` shows or hides controls for the
 * chosen behaviour and autoscale setting. `Update` polls the display manager every frame to
 * refresh the screen labels and the diagnostic buttons. Size changes are sent through the event
 * router rather than written directly.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Fields;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Input;
using MahoLator.Game.Models;
using MahoLator.Game.EventsV2;
using MahoLator.Game.EventsV2.Callbacks;
using MahoLator.Game.Toolkits.Display;
using MahoTrans.Abstractions;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Primitives;
using osuTK;


namespace MahoLator.Game.Ui.Runner.Components
{
    public sealed partial class DisplayConfig : NavigableForm
    {
        /// <summary>
        /// Cached for descendants through dependency injection. `load` binds it to the MIDlet's
        /// `DisplayBehaviour`, so the constructor default gives way to the MIDlet's value.
        /// </summary>
        [Cached]
        private readonly Bindable<DisplayBehaviour> behaviour = new(DisplayBehaviour.ConstantSize);
        /// <summary>
        /// Width and height are edit buffers for the size fields. They are overwritten whenever
        /// `displaySize` changes and sent only when "Set" is pressed.
        /// </summary>
        private readonly BindableInt width = new();
        private readonly BindableInt height = new();

        private readonly BindableBool autoscale = new();
        /// <summary>
        /// Values snap to multiples of 0.25 between 0.25 and 10. The binding to global config in
        /// `load` replaces the default of 1 with the stored setting.
        /// </summary>
        private readonly BindableFloat midletScale = new(1f)
        {
            MinValue = 0.25f,
            MaxValue = 10f,
            Precision = 0.25f
        };

        [Resolved]
        private RuntimeMIDletInfo midlet { get; set; }

        [Resolved]
        private DisplayManager displayManager { get; set; }

        [Resolved]
        private Bindable<DisplayRotation> physicalRotation { get; set; }

        [Resolved]
        private EventRouterV2 router { get; set; }

        [Resolved]
        private JvmWrapper jvm { get; set; }

        private BindingBelleButton<RunnerAction> rotateBtn;
        private BelleFloatGauge nativeScaleField;
        private BelleFloatGauge visualScaleField;

        private BelleLabelWrapper sizeField;
        private BelleLabelledText screenType;
        private BelleLabelledText screenClass;

        private BelleButton repaintButton;
        private BelleButton flushButton;

        private Drawable physicalRotationToggle;
        private BelleCheckBox autoscaleToggle;

        [Resolved]
        private IBindable<Vector2I> displaySize { get; set; }

        public DisplayConfig()
        {
            RelativeSizeAxes = Axes.None;
            Width = 400;

            Spacing = new Vector2(5f);
        }

        [BackgroundDependencyLoader]
        private void load(MLConfig config)
        {
            // Bindings are set before any control is built, so each bound copy handed out below
            // starts with the MIDlet's and the config's values.
            behaviour.BindTo(midlet.DisplayBehaviour);
            config.BindWith(MLGlobalSetting.AutosizeMIDlet, autoscale);
            config.BindWith(MLGlobalSetting.MIDletScale, midletScale);

            // The radio group gets a bound copy, so its selection writes through to `behaviour`
            // and from there to the MIDlet.
            Add(new BelleRadioGroup<DisplayBehaviour>(behaviour.GetBoundCopy())
            {
                Label = "Display behaviour"
            });

            // Width field, height field and "Set" button share one row, each taking a third of the
            // width at X offsets 0, 1/3 and 2/3.
            Add(sizeField = new BelleLabelWrapper()
            {
                Label = "Display size",
                Children = new Drawable[]
                {
                    new BelleIntegerField()
                    {
                        RelativeSizeAxes = Axes.X,
                        RelativePositionAxes = Axes.X,
                        Width = 1f / 3,

                        CurrentNumber = width
                    },
                    new BelleIntegerField()
                    {
                        RelativeSizeAxes = Axes.X,
                        RelativePositionAxes = Axes.X,
                        Width = 1f / 3,
                        X = 1f / 3,

                        CurrentNumber = height
                    },
                    new BelleButton()
                    {
                        RelativeSizeAxes = Axes.Both,
                        RelativePositionAxes = Axes.X,
                        Width = 1f / 3,
                        X = 2 / 3f,
                        Text = "Set",

                        Action = setSize
                    }
                }
            });

            // Bound directly to the MIDlet's own scale. `updateState` shows it only in
            // `AsNativeWindow` mode.
            Add(nativeScaleField = new BelleFloatGauge(-1)
            {
                Label = "Display scale",
                Current = midlet.DisplayScale
            });

            Add(autoscaleToggle = new()
            {
                Text = "Scale to available area",
                RelativeSizeAxes = Axes.X,
                Current = autoscale
            });

            // Shares its label with `nativeScaleField`, but `updateState` never shows both at
            // once.
            Add(visualScaleField = new BelleFloatGauge(-1)
            {
                Label = "Display scale",
                Current = midletScale
            });

            Add(rotateBtn = new BindingBelleButton<RunnerAction>(RunnerAction.RotateDisplay)
            {
                RelativeSizeAxes = Axes.X,
                Height = 40,
                Text = "Rotate display",
                Action = () =>
                {
                    // Rotating swaps the axes. A 240x320 display is requested as width 320, height
                    // 240.
                    Vector2I size = displaySize.Value;
                    router.ResizeDisplay(size.Y, size.X);
                }
            });

            Add(physicalRotationToggle = new BelleRadioGroup<DisplayRotation>(physicalRotation.GetBoundCopy(), true)
            {
                Label = "Display rotation",
                TooltipText = "Controls physical display rotation, does not change actual size/orientation.",
            });

            Add(screenType = new BelleLabelledText()
            {
                Label = "Current screen type"
            });

            Add(screenClass = new BelleLabelledText()
            {
                Label = "Current screen class"
            });

            Add(repaintButton = new BelleButton
            {
                RelativeSizeAxes = Axes.X,
                Height = 35,
                Text = "Force repaint",
                Action = () =>
                {
                    // With no current displayable, the button does nothing.
                    DisplayableModelBase current = displayManager.CurrentModel;
                    if (current == null)
                        return;

                    // A repaint callback is queued only for a plain `Canvas`, carrying its
                    // Java-side model.
                    if (current.Type == DisplayableType.Canvas)
                        router.CallbackQueue.Schedule(new Repaint(current.JavaModel));
                }
            });
            Add(flushButton = new BelleButton()
            {
                RelativeSizeAxes = Axes.X,
                Height = 35,
                Text = "Force flush",
                Action = () => displayManager.CurrentModel?.TryFlush()
            });
        }

        private void setSize()
        {
            // The typed values are passed to the router as they are, with no bounds check here.
            router.ResizeDisplay(width.Value, height.Value);
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            // Handlers are attached here, not in `load`, because `updateState` touches controls
            // that only exist once `load` has run.
            behaviour.BindValueChanged(_ => updateState());
            autoscale.BindValueChanged(_ => updateState());
            // The trailing `true` runs the handler at once, filling the size fields immediately.
            // The new size is also mirrored into the MIDlet's `ScreenWidth` and `ScreenHeight`.
            displaySize.BindValueChanged(e =>
            {
                width.Value = e.NewValue.X;
                height.Value = e.NewValue.Y;
                midlet.ScreenWidth.Value = e.NewValue.X;
                midlet.ScreenHeight.Value = e.NewValue.Y;

            }, true);

            // Needed because the two handlers above do not fire for the current values.
            updateState();
        }

        protected override void Update()
        {
            // Polled every frame because this form subscribes to no change event for the current
            // model.
            DisplayableModelBase screen = displayManager.CurrentModel;
            if (screen != null)
            {
                screenType.Text = screen.Type.GetLocalisableDescription();

                screenClass.Alpha = 1;
                // The model is resolved through the JVM to read its class name.
                screenClass.Text = jvm.Jvm.ResolveObject(screen.JavaModel).JavaClass.Name;

                // Repaint is offered only for `Canvas`. Flush, on the next line, is offered for
                // both `Canvas` and `GameCanvas`.
                repaintButton.Alpha = screen.Type == DisplayableType.Canvas ? 1 : 0;
                flushButton.Alpha = (screen.Type == DisplayableType.Canvas || screen.Type == DisplayableType.GameCanvas) ? 1 : 0;
            }
            else
            {
                screenType.Text = "No active screen.";

                screenClass.Alpha = 0;
                repaintButton.Alpha = 0;
                flushButton.Alpha = 0;
            }
        }

        private void updateState()
        {
            // Any `behaviour` value other than the two handled cases leaves visibility as it was.
            switch (behaviour.Value)
            {
                case DisplayBehaviour.ConstantSize:
                    nativeScaleField.Hide();
                    sizeField.Show();
                    rotateBtn.Show();
                    autoscaleToggle.Show();

                    // When autoscale is on, rotation and the visual scale gauge are hidden,
                    // leaving only the size controls and the toggle itself.
                    if (autoscale.Value)
                    {
                        physicalRotationToggle.Hide();
                        visualScaleField.Hide();
                    }
                    else
                    {
                        physicalRotationToggle.Show();
                        visualScaleField.Show();
                    }
                    break;

                case DisplayBehaviour.AsNativeWindow:
                    nativeScaleField.Show();
                    sizeField.Hide();
                    rotateBtn.Hide();
                    autoscaleToggle.Hide();
                    physicalRotationToggle.Hide();
                    visualScaleField.Hide();
                    break;
            }
        }
    }
}
