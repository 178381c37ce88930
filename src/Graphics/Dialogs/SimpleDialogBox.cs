/*
 * Shows a 450-wide confirmation box with a title, a wrapped message and two buttons whose labels
 * are prefixed with a cross or a check icon. Cancel only expires the box. Confirm runs the
 * caller's action first and then expires the box.
 */
using System;
using JetBrains.Annotations;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Input;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Graphics.Dialogs {
	internal class SimpleDialogBox : DialogBoxBase {
		public SimpleDialogBox(string title, string text, Action action, string yes, string no) {
			AddInternal(new GlobalKeyBindings(false) {
				RelativeSizeAxes = Axes.Both,
				Child = new BelleOverlay {
					Text = title,
					Child = new TextFlowContainer {
						RelativeSizeAxes = Axes.X,
						AutoSizeAxes = Axes.Y,
						Text = text
					},
					AutoSizeAxes = Axes.Y,
					Width = 450,
					Anchor = Anchor.Centre,
					Origin = Anchor.Centre,
					Buttons = [
						new CancelBelleButton {
							Text = $"{FontAwesome.Solid.Times.Icon} {no}",
							Action = () => Expire()
						},
						new OkBelleButton {
							Text = $"{FontAwesome.Solid.Check.Icon} {yes}",
							Action = () => {
								// The action runs before Expire, so if it throws, the box is not
								// expired.
								action();
								Expire();
							}
						}
					]
				}
			});
		}
	}
}
