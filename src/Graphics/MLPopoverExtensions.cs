/*
 * Shows or hides a popover by setting the target on the nearest popover container, which is either
 * the drawable itself or its closest ancestor.
 */
using System;
using osu.Framework.Graphics;

namespace MahoLator.Game.Graphics;

public static class MLPopoverExtensions
{
    /// <summary>
    /// The cast throws if the implementer is not a Drawable.
    /// </summary>
    public static void ShowPopover(this IHasBellePopover hasPopover) => setTargetOnNearestPopover((Drawable)hasPopover, hasPopover);

    /// <summary>
    /// Hiding works by passing a null target.
    /// </summary>
    public static void HideBellePopover(this Drawable drawable) => setTargetOnNearestPopover(drawable, null);

    private static void setTargetOnNearestPopover(Drawable origin, IHasBellePopover? target)
    {
        var popover = origin as MLPopoverContainer ?? origin.FindClosestParent<MLPopoverContainer>();
        if (popover is null)
            throw new InvalidOperationException($"Cannot show or hide a popover without a parent {nameof(MLPopoverContainer)} in the hierarchy");

        popover.SetTarget(target);
    }
}
