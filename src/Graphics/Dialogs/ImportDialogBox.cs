/*
 * Shows an import dialog laid out in four equal grid rows: a file picker, the file types each
 * import handler accepts, a cancel button and a hint text. Picking a file passes its full path to
 * the game's import routine. The dialog expires only when that import reports success.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Files;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osuTK;

namespace MahoLator.Game.Graphics.Dialogs {
	public class ImportDialogBox : DialogBoxBase {
		/// <summary>
		/// Nullable, so the dialog still builds when no game is resolved; onSelectionChange then
		/// does nothing.
		/// </summary>
		[Resolved]
		private MahoLatorGame? game { get; set; }

		public ImportDialogBox(ImportHandler[] handlers) {
			var fileSelector = new BelleFileSelector {
				RelativeSizeAxes = Axes.Both
			};
			fileSelector.CurrentFile.ValueChanged += onSelectionChange;

			var formatSection = new BelleSection {
				Text = "Acceptable files"
			};
			foreach (var handler in handlers) {
				formatSection.Add(new BelleLabelledText {
					Label = handler.Description,
					Text = string.Join(", ", handler.Extensions.Select(x => '*' + x))
				});
			}

			AddInternal(new GlobalKeyBindings(false) {
				RelativeSizeAxes = Axes.Both,
				Padding = new MarginPadding(50),
				Children = new Drawable[] {
					new BelleOverlayBody(),
					new GridContainer {
						RelativeSizeAxes = Axes.Both,
						Padding = new MarginPadding(10),
						RowDimensions = new[] {
							new Dimension(GridSizeMode.Distributed),
							new Dimension(GridSizeMode.Distributed),
							new Dimension(GridSizeMode.Distributed),
							new Dimension(GridSizeMode.Distributed),
						},
						Content = new[] {
							new Drawable[] { fileSelector },
							new Drawable[] { formatSection },
							new Drawable[] {
								new CancelBelleButton {
									RelativeSizeAxes = Axes.X,
									Height = 40,
									Text = "Cancel",
									Action = () => Expire()
								},
							},
							new Drawable[] {
								new TextFlowContainer {
									Margin = new MarginPadding { Top = 5 },
									RelativeSizeAxes = Axes.X,
									AutoSizeAxes = Axes.Y,
									Text = "Instead of using this menu, you can drag&drop files, \"open\" them through ML in OS file explorer"
										+ " or pass them via command-line args. The latter 2 methods requere ML already running to know its state."
								}
							}
						}
					}
				}
			});
		}

		private void onSelectionChange(ValueChangedEvent<FileInfo> e) {
			// A null file or a missing game ends the handler without importing.
			if (e.NewValue == null || game == null) {
				return;
			}
			// When the import returns false, the dialog stays open so another file can be picked.
			if (game.HandleImport(e.NewValue.FullName)) {
				Expire();
			}
		}
	}
}
