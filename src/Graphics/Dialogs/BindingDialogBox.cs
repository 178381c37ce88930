/*
 * Shows a dimmed, centred prompt that waits for the next mouse, keyboard, joystick, MIDI, scroll
 * or tablet input and turns it into a KeyCombination. Each input handler funnels into apply, which
 * adds whatever modifier keys are currently held to the triggering key, passes the result to
 * onChange and expires the dialog. The Remove and Cancel buttons expire it without calling
 * onChange; Remove then runs its own callback. Keyboard input is aimed at the dialog by the focus
 * change requested in LoadComplete.
 */
using System;
using System.Linq;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Buttons;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using osu.Framework.Input.States;
using osu.Framework.Localisation;
using osu.Framework.Utils;
using osuTK;
using osuTK.Graphics;
using osuTK.Input;
#nullable disable
namespace MahoLator.Game.Graphics.Dialogs
{
    public partial class BindingDialogBox : CompositeDrawable
    {
        /// <summary>
        /// Receives the captured combination once, just before the dialog expires; it is never
        /// called when the dialog is cancelled or the bind removed.
        /// </summary>
        private readonly Action<KeyCombination> onChange;
        private readonly BelleOverlay overlay;

        /// <summary>
        /// Together with the focus change in LoadComplete, this lets non-positional input such as
        /// key, MIDI and joystick presses be directed at this dialog while it waits.
        /// </summary>
        public override bool AcceptsFocus => true;
        public override bool RequestsFocus => true;

        public override bool HandlePositionalInput => true;
        public override bool HandleNonPositionalInput => true;

        [Resolved]
        private IToastsContainer toasts { get; set; }

        public BindingDialogBox(LocalisableString action, KeyCombination? current, Action<KeyCombination> onChange, Action remove = null)
        {
            this.onChange = onChange;
            RelativeSizeAxes = Axes.Both;

            var buttons = new System.Collections.Generic.List<BelleButton>();
            // The remove button is offered only when a callback is given; it expires the dialog
            // first and then runs the callback.
            if (remove != null)
            {
                buttons.Add(new BelleButton
                {
                    Text = "Remove this bind",
                    Action = () =>
                    {
                        Expire();
                        remove();
                    },
                });
            }
            buttons.Add(new BelleButton
            {
                Text = "Cancel",
                Action = () =>
                {
                    Expire();
                },
            });

            var contentChildren = new System.Collections.Generic.List<Drawable>();

            contentChildren.Add(new TextFlowContainer
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Text = "Press key combination to bind it. You can use any text, midi, mouse, tablet, gamepad buttons and combine them with shift/ctrl/super/alt. Left mouse button and pen tip are not bindable.",
            });

            // The current-binding row appears only when a combination is already bound; a null
            // value leaves it out.
            if (current.HasValue)
            {
                contentChildren.Add(new FillFlowContainer
                {
                    AutoSizeAxes = Axes.Both,
                    Children = new Drawable[]
                    {
                        new SpriteText
                        {
                            Text = "Current bind: ",
                            Margin = new MarginPadding { Vertical = 6 },
                        },
                        new DrawableKeyCombination
                        {
                            Combination = current.Value,
                        },
                    },
                });
            }

            contentChildren.Add(new SpriteText { Text = "Buttons below can be clicked with M1 or PT." });

            AddInternal(new Box
            {
                Colour = Color4.Black,
                RelativeSizeAxes = Axes.Both,
                Alpha = 0.5f,
            });

            AddInternal(overlay = new BelleOverlay
            {
                Width = 600,
                AutoSizeAxes = Axes.Y,
                Anchor = Anchor.Centre,
                Origin = Anchor.Centre,
                Text = action,
                Child = new FillFlowContainer
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Spacing = new Vector2(5),
                    Direction = FillDirection.Vertical,
                    Children = contentChildren,
                },
                Buttons = buttons,
            });
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            // The focus change is deferred until after children have updated this frame, so that
            // this dialog becomes the focused drawable while it waits for input.
            ScheduleAfterChildren(() => GetContainingInputManager().ChangeFocus(this));
        }

        private void apply(InputState fullState, InputKey triggerKey)
        {
            onChange(withModifiers(fullState, triggerKey));
            Expire();
        }

        /// <summary>
        /// Keeps only the modifier keys from the full input state and appends the trigger, e.g.
        /// holding Ctrl and Shift while pressing the right mouse button gives a combination of
        /// Ctrl, Shift and the right button; with nothing held the result is the trigger alone.
        /// </summary>
        private static KeyCombination withModifiers(InputState fullState, InputKey triggerKey)
            => new KeyCombination(KeyCombination.FromInputState(fullState).Keys.Where(KeyCombination.IsModifierKey).Append(triggerKey).ToArray());

        /// <summary>
        /// Claiming hover and mouse moves keeps drawables behind the dialog from reacting to the
        /// pointer while it is open.
        /// </summary>
        protected override bool OnMouseMove(MouseMoveEvent e) => true;
        protected override bool OnHover(HoverEvent e) => true;

        protected override bool OnMouseDown(MouseDownEvent e)
        {
            // The left button never binds; it is consumed here, and the toast is skipped while the
            // pointer is over one of the dialog's buttons, so clicking Cancel or Remove shows no
            // message.
            if (e.Button == MouseButton.Left)
            {
                if (!overlay.Buttons.Any(x => x.IsHovered))
                    toasts.Push(ToastType.Info, "Left mouse button is not bindable.");
                return true;
            }

            apply(e.CurrentState, KeyCombination.FromMouseButton(e.Button));
            return true;
        }

        protected override bool OnKeyDown(KeyDownEvent e)
        {
            // Keys ordered before F1 in the Key enum, such as the modifier keys, are swallowed
            // without binding, so holding Shift or Ctrl keeps the dialog waiting for the actual
            // trigger key.
            if (e.Key >= Key.F1)
            {
                apply(e.CurrentState, KeyCombination.FromKey(e.Key));
            }
            return true;
        }

        protected override bool OnJoystickPress(JoystickPressEvent e)
        {
            apply(e.CurrentState, KeyCombination.FromJoystickButton(e.Button));
            return true;
        }

        protected override bool OnMidiDown(MidiDownEvent e)
        {
            apply(e.CurrentState, KeyCombination.FromMidiKey(e.Key));
            return true;
        }

        protected override bool OnScroll(ScrollEvent e)
        {
            // Only the first key produced from the scroll delta is used as the trigger.
            apply(e.CurrentState, KeyCombination.FromScrollDelta(e.ScrollDelta).First());
            return true;
        }

        protected override bool OnTabletPenButtonPress(TabletPenButtonPressEvent e)
        {
            apply(e.CurrentState, KeyCombination.FromTabletPenButton(e.Button));
            return true;
        }

        protected override bool OnTabletAuxiliaryButtonPress(TabletAuxiliaryButtonPressEvent e)
        {
            apply(e.CurrentState, KeyCombination.FromTabletAuxiliaryButton(e.Button));
            return true;
        }
    }
}
