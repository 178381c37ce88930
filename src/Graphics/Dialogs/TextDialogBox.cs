/*
 * Shows a 450-wide box with one text field prefilled with the given text, plus cancel and confirm
 * buttons. After loading, it moves input focus to the field. Confirm passes the field's current
 * text to the caller's action and then expires the box; cancel only expires it.
 */
using System;
using JetBrains.Annotations;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Fields;
using MahoLator.Game.Input;

namespace MahoLator.Game.Graphics.Dialogs {
	public class TextDialogBox : DialogBoxBase {
		private readonly Action<string> action;
		private readonly BelleTextField field;

		public TextDialogBox(string title, string text, Action<string> action, string actionText) {
			this.action = action;
			field = new BelleTextField {
				RelativeSizeAxes = osu.Framework.Graphics.Axes.X,
				Text = text
			};
			AddInternal(new GlobalKeyBindings(false) {
				RelativeSizeAxes = osu.Framework.Graphics.Axes.Both,
				Child = new BelleOverlay {
					Text = title,
					Child = field,
					AutoSizeAxes = osu.Framework.Graphics.Axes.Y,
					Width = 450,
					Anchor = osu.Framework.Graphics.Anchor.Centre,
					Origin = osu.Framework.Graphics.Anchor.Centre,
					Buttons = [
						new CancelBelleButton {
							Text = "Cancel",
							Action = onCancel
						},
						new OkBelleButton {
							Text = actionText,
							Action = onOk
						}
					]
				}
			});
		}

		protected override void LoadComplete() {
			base.LoadComplete();
			// Deferring until after children update means the field is loaded into the input
			// hierarchy before it takes focus.
			ScheduleAfterChildren(() => {
				GetContainingInputManager().ChangeFocus(field);
			});
		}

		private void onCancel() {
			Expire();
		}

		private void onOk() {
			// The text is read when the button is pressed, so it includes any edits made in the
			// field.
			action(field.Text);
			Expire();
		}
	}
}
