using MahoLator.Game.Graphics.Belle;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Events;
using osu.Framework.Testing;
using osuTK;

namespace MahoLator.Game.Graphics;

/// <summary>
/// Shows one BellePopover at a time above its content, next to the drawable it belongs to. A click
/// that no control takes opens the popover of the front-most drawable under the cursor that has
/// one; while a popover is open, a click outside it only closes it.
/// </summary>
[Cached]
public partial class MLPopoverContainer : Container
{
    private readonly Container content;
    private readonly Container popoverLayer;

    private Drawable? target;
    private BellePopover? popover;

    protected override Container<Drawable> Content => content;

    public MLPopoverContainer()
    {
        // The catcher lies between the content and the popovers, so it sees clicks that miss the
        // open popover before the content does.
        AddInternal(content = new Container { RelativeSizeAxes = Axes.Both });
        AddInternal(new OutsideClickCatcher(this));
        AddInternal(popoverLayer = new Container { RelativeSizeAxes = Axes.Both });
    }

    /// <summary>
    /// Replaces the open popover with the target's one; null only closes it. Nothing changes while
    /// the open popover's CanClose says no, and a target that returns no popover leaves none open.
    /// </summary>
    public void SetTarget(IHasBellePopover? newTarget)
    {
        if (popover != null && !popover.CanClose())
            return;

        close();

        var newPopover = newTarget?.GetPopover();
        if (newPopover == null)
            return;

        target = (Drawable)newTarget!;
        popover = newPopover;
        popoverLayer.Add(popover);
        updatePosition();
        popover.Show();
    }

    private void close()
    {
        if (popover == null)
            return;

        // Kept until its closing fade ends.
        popover.Hide();
        popover.Expire();
        popover = null;
        target = null;
    }

    protected override bool OnClick(ClickEvent e)
    {
        var hit = findTargetAt(e.ScreenSpaceMousePosition);
        if (hit == null)
            return false;

        SetTarget(hit);
        return true;
    }

    /// <summary>
    /// Of nested or overlapping targets, the one drawn last, on top, wins; targets in a hidden
    /// subtree are skipped.
    /// </summary>
    private IHasBellePopover? findTargetAt(Vector2 screenSpacePos)
        => content.ChildrenOfType<IHasBellePopover>().LastOrDefault(t => t is Drawable d && isShown(d) && d.ReceivePositionalInputAt(screenSpacePos));

    private bool isShown(Drawable d)
    {
        for (Drawable? p = d; p != null && p != content; p = p.Parent)
        {
            if (!p.IsPresent)
                return false;
        }

        return true;
    }

    protected override void UpdateAfterChildren()
    {
        base.UpdateAfterChildren();

        if (popover == null || target == null)
            return;

        // The popover follows its target as it scrolls or moves, and closes with it.
        if (target.Parent == null || !target.IsPresent)
            close();
        else
            updatePosition();
    }

    /// <summary>
    /// The popover opens below a target in the upper half and above one in the lower half. It grows
    /// rightwards from a target in the left third, leftwards from one in the right third, and is
    /// centred otherwise.
    /// </summary>
    private void updatePosition()
    {
        var topLeft = target!.ToSpaceOfOtherDrawable(Vector2.Zero, popoverLayer);
        var bottomRight = target.ToSpaceOfOtherDrawable(target.DrawSize, popoverLayer);
        var centre = (topLeft + bottomRight) / 2;
        var size = popoverLayer.DrawSize;

        bool below = centre.Y < size.Y / 2;
        var point = new Vector2(centre.X, below ? bottomRight.Y : topLeft.Y);
        Anchor anchor = below ? Anchor.TopCentre : Anchor.BottomCentre;
        float side = 0.5f;

        if (centre.X < size.X / 3)
        {
            anchor = below ? Anchor.TopLeft : Anchor.BottomLeft;
            point.X = topLeft.X;
            side = 0;
        }
        else if (centre.X > size.X * 2 / 3)
        {
            anchor = below ? Anchor.TopRight : Anchor.BottomRight;
            point.X = bottomRight.X;
            side = 1;
        }

        // The popover hangs from the same corner of this container, so its position counts from
        // that corner.
        popover!.Anchor = anchor;
        popover.PopoverAnchor = anchor;
        popover.Position = point - size * new Vector2(side, below ? 0 : 1);
    }

    private partial class OutsideClickCatcher : Drawable
    {
        private readonly MLPopoverContainer container;

        /// <summary>
        /// Keeps the catcher in place until the press that closed the popover has ended, so its
        /// click reaches neither the content nor the target it would open again.
        /// </summary>
        private bool closingPress;

        public OutsideClickCatcher(MLPopoverContainer container)
        {
            this.container = container;
            RelativeSizeAxes = Axes.Both;
            AlwaysPresent = true;
        }

        public override bool ReceivePositionalInputAt(Vector2 screenSpacePos)
            => (container.popover != null || closingPress) && base.ReceivePositionalInputAt(screenSpacePos);

        protected override bool OnMouseDown(MouseDownEvent e)
        {
            closingPress = true;
            container.SetTarget(null);
            return true;
        }

        protected override void OnMouseUp(MouseUpEvent e) => Schedule(() => closingPress = false);

        protected override bool OnClick(ClickEvent e) => true;
    }
}
