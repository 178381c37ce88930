/*
 * Shows one saved snapshot as a clickable row with an icon, a name and a save time. Clicking loads
 * the snapshot using the manager's default timeline behaviour. The context menu offers both load
 * variants, a timeline-only load, rename and delete. The `name` field is the key for every
 * `SnapshotManager` call and changes only after a successful rename.
 */
using System;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Bases;
using MahoLator.Game.IO;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osuTK;


namespace MahoLator.Game.Ui.Runner.Components
{
    internal partial class DrawableSnapshot : BelleClickableBase, IHasMLMenu, IHasTooltip
    {
        [Resolved]
        private SnapshotManager snapshotManager { get; set; }

        [Resolved]
        private IToastsContainer toasts { get; set; }

        [Resolved]
        private IDialogContainer dialogs { get; set; }

        /// <summary>
        /// Not readonly: `tryRename` replaces it, and every later menu action uses the new value.
        /// </summary>
        private string name;

        private readonly Sprite icon;
        private readonly SpriteText nameText;

        public DrawableSnapshot(string name, DateTime time)
        {
            this.name = name;

            RelativeSizeAxes = Axes.X;
            Height = 50;

            AddInternal(new Container()
            {
                Size = new Vector2(50),
                X = 5,
                Child = icon = new Sprite()
                {
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre,
                    FillMode = FillMode.Fit
                }
            });

            AddInternal(nameText = new SpriteText()
            {
                Y = 5,
                X = 60,
                Text = name
            });
            // The time text is formatted with the current culture's short date and long time
            // patterns.
            AddInternal(new SpriteText()
            {
                Y = 25,
                X = 60,
                Text = time.ToShortDateString() + " " + time.ToLongTimeString()
            });
        }

        [BackgroundDependencyLoader]
        private void load(LocalImagesStore lis, RuntimeMIDletInfo midlet)
        {
            // The icon is fetched once, by MIDlet and snapshot name, when this row loads.
            icon.Texture = lis.GetMIDletSnapshotIcon(midlet, name);
            
            // Relative sizing makes the sprite fill its 50x50 container, and `FillMode.Fit` keeps
            // the aspect ratio.
            icon.RelativeSizeAxes = Axes.Both;
            icon.Size = new Vector2(1);
        }

        private void tryRename(string text)
        {
            // An unchanged or blank name is ignored without any toast.
            if (text == name)
                return;

            if (string.IsNullOrWhiteSpace(text))
                return;

            // A false result is taken to mean the name is taken. The local name and label change
            // only on success, to the name the folder was stored under.
            if (snapshotManager.RenameSnapshot(name, ref text))
            {
                name = text;
                nameText.Text = text;
            }
            else
                toasts.Push(ToastType.Warning, "Such file already exists. Choose another name.");
        }

        public MLMenuItem[] PositionalContextMenuItems
        {
            get
            {
                // The "(default)" suffix marks the item matching `LoadWithTimelineByDefault`, the
                // same choice a plain click makes.
                string noTimelineString = "Load, keep current timeline";
                if (snapshotManager.LoadWithTimelineByDefault.Value == TimelineLoadBehaviour.NoTimeline)
                    noTimelineString += " (default)";

                string withTimelineString = "Load with timeline";
                if (snapshotManager.LoadWithTimelineByDefault.Value == TimelineLoadBehaviour.WithTimeline)
                    withTimelineString += " (default)";

                // The items are rebuilt on every get, so the suffixes follow the current setting.
                return new[]
                {
                    new MLMenuItem(noTimelineString, () => loadSnap(false)),
                    new MLMenuItem(withTimelineString, () => loadSnap(true)),
                    new MLMenuItem("Load only timeline", () =>
                    {
                        snapshotManager.LoadTimeline(name);
                        toasts.Confirm(this);
                    }),
                    new MLMenuItem("Rename", () =>
                    {
                        dialogs.PushText("Enter new name for the snapshot", "Rename", tryRename, name);
                    }),
                    new MLMenuItem("Delete", () =>
                    {
                        snapshotManager.DeleteSnapshot(name);
                        // The row expires right after the delete call, without checking any
                        // result.
                        Expire();
                    })
                };
            }
        }

        public MLMenuItem[] NonPositionalContextMenuItems
        {
            get
            {
                // Without focus this returns null, so only positional menus list these items.
                if (!HasFocus)
                    return null;

                return PositionalContextMenuItems;
            }
        }
        
        protected override void SelectAction()
        {
            // A `WithTimeline` default loads with events. `NoTimeline` or any other value loads
            // without them.
            loadSnap(snapshotManager.LoadWithTimelineByDefault.Value == TimelineLoadBehaviour.WithTimeline);
        }

        private void loadSnap(bool loadEvents)
        {
            // After loading, a confirmation toast is shown and the enclosing popover is closed.
            snapshotManager.LoadSnapshotFromStorage(name, loadEvents);
            toasts.Confirm(this);
            this.HideBellePopover();
        }

        public LocalisableString TooltipText
        {
            get
            {
                switch (snapshotManager.LoadWithTimelineByDefault.Value)
                {
                    case TimelineLoadBehaviour.NoTimeline:
                        return "Load snapshot WITHOUT timeline. For other options use context menu.";

                    case TimelineLoadBehaviour.WithTimeline:
                        return "Load snapshot WITH timeline. For other options use context menu.";
                }

                // For any other setting the tooltip is the default, empty `LocalisableString`.
                return default;
            }
        }
    }
}
