/*
 * A scroll container that ignores drag, wheel and key input when its content has next to nothing
 * to scroll, so those events pass on to other handlers instead of being consumed. It also swaps
 * the default scrollbar for a rounded white bar that brightens while hovered.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Input.Events;
using osuTK;

namespace MahoLator.Game.Graphics
{
    public partial class MLScrollContainer<T> : ScrollContainer<T>
        where T : Drawable
    {
        public MLScrollContainer(Direction scrollDirection = Direction.Vertical)
            : base(scrollDirection)
        {
        }

        protected override bool OnDragStart(DragStartEvent e)
        {
            // A scrollable extent under 0.001 counts as no overflow; returning false marks the
            // drag as unhandled, so it can reach an enclosing scroll container or other drawables.
            if (ScrollableExtent < 0.001f)
                return false;
            return base.OnDragStart(e);
        }

        protected override bool OnScroll(ScrollEvent e)
        {
            // Same threshold as for drags, so wheel input over content that fits is left
            // unhandled.
            if (ScrollableExtent < 0.001f)
                return false;
            return base.OnScroll(e);
        }

        protected override bool OnKeyDown(KeyDownEvent e)
        {
            // Same check for key presses, leaving keys unhandled when there is nothing to scroll.
            if (ScrollableExtent < 0.001f)
                return false;
            return base.OnKeyDown(e);
        }

        protected override ScrollbarContainer CreateScrollbar(Direction direction) => new MLScrollbar(direction);

        protected partial class MLScrollbar : ScrollbarContainer
        {
            /// <summary>
            /// Stays at half opacity while idle and goes fully opaque while the pointer is over the
            /// bar.
            /// </summary>
            private readonly Circle circle;

            public MLScrollbar(Direction direction)
                : base(direction)
            {
                Child = circle = new Circle
                {
                    RelativeSizeAxes = Axes.Both,
                    Colour = Colour4.White,
                    Alpha = 0.5f
                };
            }

            protected override bool OnHover(HoverEvent e)
            {
                circle.FadeIn(200);
                return base.OnHover(e);
            }

            protected override void OnHoverLost(HoverLostEvent e)
            {
                circle.FadeTo(0.5f, 200);
                base.OnHoverLost(e);
            }

            private const float dim_size = 8;

            public override void ResizeTo(float val, int duration = 0, Easing easing = Easing.None)
            {
                // Starts from an 8×8 size and replaces only the component along the scroll axis;
                // with the framework's Horizontal = 0 and Vertical = 1, a vertical bar given 120
                // becomes 8 wide and 120 tall.
                Vector2 newSize = new Vector2(dim_size) { [(int)ScrollDirection] = val };

                this.ResizeTo(newSize, duration, easing);
            }
        }
    }
}
