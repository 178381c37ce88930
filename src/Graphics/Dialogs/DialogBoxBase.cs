/*
 * Base for full-screen dialogs: it fills its parent, draws a half-transparent black backdrop and
 * consumes clicks, mouse presses, moves, drags, hover, scroll and key events so the screen behind
 * the dialog does not react to them.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osuTK.Graphics;
using osu.Framework.Input.Events;
namespace MahoLator.Game.Graphics.Dialogs
{
    public partial class DialogBoxBase : CompositeDrawable
    {
        public DialogBoxBase()
        {
            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;
            RelativeSizeAxes = Axes.Both;

            // Depth 1 places the backdrop behind content that subclasses add at the default depth
            // of 0.
            AddInternal(new Box
            {
                Colour = Color4.Black,
                RelativeSizeAxes = Axes.Both,
                Alpha = 0.5f,
                Depth = 1
            });
        }

        protected override bool OnClick(ClickEvent e) => true;
        protected override bool OnMouseDown(MouseDownEvent e) => true;
        protected override bool OnMouseMove(MouseMoveEvent e) => true;
        protected override bool OnDragStart(DragStartEvent e) => true;
        protected override bool OnKeyDown(KeyDownEvent e) => true;
        protected override bool OnHover(HoverEvent e) => true;
        protected override bool OnScroll(ScrollEvent e) => true;
    }
}
