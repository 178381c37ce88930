/*
 * Builds the snapshot loading popover: a "Load latest" button bound to the LoadState action, a
 * scrollable list of saved snapshots, and a footer with the default timeline setting and the
 * record store kind. Each frame its height follows 80% of the popover container. loadLatest loads
 * the first entry from GetSnapshots, with or without the timeline as the setting says, confirms
 * with a toast, then hides the popover.
 */
using System;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Input;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class SnapshotLoad : GridContainer
{
	[Resolved]
	private SnapshotManager snapshotManager { get; set; } = null!;

	[Resolved]
	private IToastsContainer toasts { get; set; } = null!;

	[Resolved]
	private JvmWrapper jvm { get; set; } = null!;

	[Resolved]
	private MLPopoverContainer popoverContainer { get; set; } = null!;

	public SnapshotLoad()
	{
		Width = 400;
	}

	[BackgroundDependencyLoader]
	private void load()
	{
		var list = new NavigableForm
		{
			Spacing = new Vector2(5)
		};

		// The five rows are the button, a 5 px gap, the list taking the remaining space, another 5
		// px gap and the footer.
		RowDimensions = new[]
		{
			new Dimension(GridSizeMode.AutoSize),
			new Dimension(GridSizeMode.Absolute, 5),
			new Dimension(GridSizeMode.Distributed),
			new Dimension(GridSizeMode.Absolute, 5),
			new Dimension(GridSizeMode.AutoSize)
		};
		Content = new Drawable[][]
		{
			new Drawable[]
			{
				new BindingBelleButton<RunnerAction>(RunnerAction.LoadState)
				{
					Text = "Load latest",
					RelativeSizeAxes = Axes.X,
					Height = 40,
					Action = loadLatest
				}
			},
			new Drawable[] { Empty() },
			new Drawable[]
			{
				new MLScrollContainer
				{
					RelativeSizeAxes = Axes.Both,
					Child = list
				}
			},
			new Drawable[] { Empty() },
			new Drawable[]
			{
				new FillFlowContainer
				{
					RelativeSizeAxes = Axes.X,
					AutoSizeAxes = Axes.Y,
					Children = new Drawable[]
					{
						new BelleRadioGroup<TimelineLoadBehaviour>(snapshotManager.LoadWithTimelineByDefault.GetBoundCopy())
						{
							Label = "When clicking a snapshot...",
							TooltipText = "Another option will be available in context menu",
						},
						new BelleLabelledText
						{
							Label = "Record store",
							Text = jvm.Jvm.Toolkit.RecordStore is Toolkits.Rms.StorageRms ? "Storage-based" : "Detached"
						}
					}
				}
			}
		};

		foreach (var (key, date) in snapshotManager.GetSnapshots())
		{
			list.Add(new DrawableSnapshot(key, date));
		}
	}

	protected override void Update()
	{
		base.Update();
		Height = popoverContainer.ChildSize.Y * 0.8f;
	}

	private void loadLatest()
	{
		var snapshots = snapshotManager.GetSnapshots();
		if (snapshots.Length == 0)
		{
			toasts.Push(ToastType.Info, "This midlet has no snapshots. Save one first.");
		}
		else
		{
			// Item1 is the snapshot key, and the first entry in the list is the one the button
			// treats as latest.
			snapshotManager.LoadSnapshotFromStorage(snapshots[0].Item1, snapshotManager.LoadWithTimelineByDefault.Value == TimelineLoadBehaviour.WithTimeline);
			toasts.Confirm(this);
		}

		// The popover hides in both branches, including when nothing was loaded.
		this.HideBellePopover();
	}
}
