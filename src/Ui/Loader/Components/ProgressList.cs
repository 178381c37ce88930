/*
 * Shows a vertical list of named steps, each marked as pending, in progress or completed with an
 * icon and a text colour. SetCurrentTask takes the index of the active step and updates every
 * entry at once.
 */
using MahoLator.Game.Graphics.Belle;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osuTK;

namespace MahoLator.Game.Ui.Loader.Components
{
    public partial class ProgressList : FillFlowContainer<ProgressList.ProgressEntry>
    {
        public ProgressList(params string[] items)
        {
            AutoSizeAxes = Axes.X | Axes.Y;
            Direction = FillDirection.Vertical;
            foreach (var item in items)
            {
                Add(new ProgressEntry(item));
            }
        }

        /// <summary>
        /// Entries before t become completed, entry t becomes in progress, and the rest become
        /// pending. With four entries and t = 2, that gives completed, completed, in progress,
        /// pending. A t of Count or more marks every entry completed and returns before indexing
        /// past the end. A negative t marks entry 0 in progress.
        /// </summary>
        public void SetCurrentTask(int t)
        {
            t = Math.Min(t, Count);
            var i = 0;
            for (; i < t; i++)
            {
                this[i].State = EntryState.Completed;
            }
            if (i >= Count)
            {
                return;
            }
            this[i].State = EntryState.InProgress;
            for (++i; i < Count; i++)
            {
                this[i].State = EntryState.Pending;
            }
        }

        public enum EntryState
        {
            Pending,
            InProgress,
            Completed,
        }

        public partial class ProgressEntry : Container
        {
            private readonly SpriteIcon icon;
            private readonly SpriteText text;

            public ProgressEntry(string text)
            {
                Height = 40;
                Padding = new MarginPadding(5);

                Add(icon = new SpriteIcon { Size = new Vector2(30) });
                Add(this.text = new SpriteText { X = 35, Font = BelleFonts.LightNokiaSans.With(size: 30), Text = text });
                // Applies the pending look at creation, so a new entry shows no icon and white
                // text.
                State = EntryState.Pending;
            }

            /// <summary>
            /// Setter only: the state is not stored, so it cannot be read back. Each assignment
            /// just restyles the icon and text.
            /// </summary>
            public EntryState State
            {
                set
                {
                    switch (value)
                    {
                        case EntryState.Pending:
                            // The icon's colour is left unchanged here, which does not matter
                            // because no glyph is drawn.
                            icon.Icon = default;
                            text.Colour = Colour4.White;
                            break;
                        case EntryState.InProgress:
                            icon.Icon = FontAwesome.Solid.Forward;
                            icon.Colour = BelleColors.Selection;
                            text.Colour = BelleColors.Selection;
                            break;
                        case EntryState.Completed:
                            icon.Icon = FontAwesome.Solid.Check;
                            icon.Colour = Colour4.Lime;
                            text.Colour = Colour4.Gray;
                            break;
                        default:
                            // Only the three defined states are accepted; any other value cast to
                            // the enum throws.
                            throw new ArgumentOutOfRangeException(nameof(value), value, null);
                    }
                }
            }
        }
    }
}
