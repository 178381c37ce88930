/*
 * Lays out two vertical panels, Left and Right, side by side at half width each, with 5 px of
 * inner padding on each side of the gap. Each frame, Update compares the container's own draw
 * width with MinWidthForFullSize and switches between this two-column layout and a stacked one. In
 * the stacked layout both panels span the full width and have no padding, and the outer flow wraps
 * Right below Left with a 5 px vertical gap. Callers fill the panels through LeftChildren and
 * RightChildren or directly through the public fields.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osuTK;

namespace MahoLator.Game.Graphics
{
    public partial class InlineTwoPanelsContainer : FillFlowContainer
    {
        public readonly FillFlowContainer Left;
        public readonly FillFlowContainer Right;
        /// <summary>
        /// Records the current layout so panel sizes and padding are only reassigned when the
        /// layout actually changes, not every frame.
        /// </summary>
        bool fullSize;

        /// <summary>
        /// The threshold is in pixels and is public, so it can be changed after construction; the
        /// next Update applies it.
        /// </summary>
        public int MinWidthForFullSize;

        public InlineTwoPanelsContainer()
        {
            fullSize = true;
            MinWidthForFullSize = 800;

            RelativeSizeAxes = Axes.X;
            AutoSizeAxes = Axes.Y;

            Spacing = new Vector2(0, 5);

            Children = [
                Left = new FillFlowContainer
                {
                    AutoSizeAxes = Axes.Y,
                    RelativeSizeAxes = Axes.X,
                    Width = 0.5f,
                    Padding = new MarginPadding { Right = 5 },
                    Spacing = new Vector2(5),
                },
                Right = new FillFlowContainer
                {
                    AutoSizeAxes = Axes.Y,
                    RelativeSizeAxes = Axes.X,
                    Width = 0.5f,
                    Padding = new MarginPadding { Left = 5 },
                    Spacing = new Vector2(5),
                }
            ];
        }

        public Drawable[] LeftChildren
        {
            // Replaces all of the panel's current children with the given array.
            set => Left.ChildrenEnumerable = value;
        }

        public Drawable[] RightChildren
        {
            set => Right.ChildrenEnumerable = value;
        }

        protected override void Update()
        {
            if (fullSize)
            {
                // With the default threshold, a width of 799 switches to stacked panels and a
                // width of 800 keeps two columns.
                if (DrawWidth < MinWidthForFullSize)
                {
                    fullSize = false;
                    // A relative width of 1 makes each panel fill the row, so the flow places
                    // Right underneath Left.
                    Left.Width = 1;
                    Right.Width = 1;
                    Left.Padding = new MarginPadding();
                    Right.Padding = new MarginPadding();
                }
            }
            else
            {
                // This uses the same boundary as the other branch, so a width exactly at the
                // threshold always gives two columns.
                if (DrawWidth >= MinWidthForFullSize)
                {
                    fullSize = true;
                    Left.Width = 0.5f;
                    Right.Width = 0.5f;
                    Left.Padding = new MarginPadding { Right = 5 };
                    Right.Padding = new MarginPadding { Left = 5 };
                }
            }
        }
    }
}
