/*
 * Shows a titled list of menu items plus a cancel button over the dimmed base dialog. The dialog
 * is cached so each list entry can resolve it, run its item's action and then expire the whole
 * dialog; Cancel expires it without running any item.
 */
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Lists;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Input;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Localisation;
namespace MahoLator.Game.Graphics.Dialogs
{
    [Cached]
    internal partial class ChoiceDialogBox : DialogBoxBase
    {
        public ChoiceDialogBox(string title, MLMenuItem[] buttons, string cancelText)
        {
            AddInternal(new GlobalKeyBindings
            {
                RelativeSizeAxes = Axes.Both,
                Child = new BelleOverlay
                {
                    Text = title,
                    Child = new ButtonsList
                    {
                        ItemsList = buttons,
                    },
                    AutoSizeAxes = Axes.Y,
                    Width = 450,
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre,
                    Buttons = new[]
                    {
                        new CancelBelleButton
                        {
                            Text = cancelText,
                            Action = () => Expire(),
                        },
                    },
                },
            });
        }

        private partial class ButtonsList : NavigableList<MLMenuItem, DrawableDialogButton>
        {
            public ButtonsList()
            {
                RelativeSizeAxes = Axes.X;
                AutoSizeAxes = Axes.Y;
            }

            protected override DrawableDialogButton CreateDrawable(MLMenuItem item) => new DrawableDialogButton(item);
        }

        private partial class DrawableDialogButton : BelleBasicListItem<MLMenuItem>
        {
            /// <summary>
            /// Each menu item becomes one entry labelled with the item's own text.
            /// </summary>
            public DrawableDialogButton(MLMenuItem button)
                : base(button, button.Text)
            {
            }

            /// <summary>
            /// Resolves the enclosing ChoiceDialogBox, which is cached for this lookup.
            /// </summary>
            [Resolved]
            private ChoiceDialogBox box { get; set; }

            /// <summary>
            /// Items without an action still close the dialog; when an action exists it runs before
            /// the box expires.
            /// </summary>
            public override void SelectTriggered()
            {
                Model.Action?.Invoke();
                box.Expire();
            }
        }
    }
}
