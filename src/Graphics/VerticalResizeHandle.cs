/*
 * Drag handle that changes target's height by the opposite of the vertical drag, so dragging up
 * makes it taller, within minHeight and the parent's height minus minFreeSpace.
 */
using System;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Input.Events;

namespace MahoLator.Game.Graphics;

public partial class VerticalResizeHandle(Drawable target, float minHeight, float minFreeSpace) : Drawable
{
	protected override bool OnDragStart(DragStartEvent e) => true;

	protected override void OnDrag(DragEvent e)
	{
		if (target.RelativeSizeAxes.HasFlag(Axes.Y))
		{
			// Relative heights are turned into absolute units for clamping and then turned back;
			// for example, factor 400 and Height 0.5 give 200, and a delta of -20 gives 220,
			// stored as 0.55.
			var actualScale = target.Parent.RelativeToAbsoluteFactor.Y;
			var value = target.Height * actualScale - e.Delta.Y;
			target.Height = clampHeight(value) / actualScale;
		}
		else
		{
			var value = target.Height - e.Delta.Y;
			target.Height = clampHeight(value);
		}
	}

	private float clampHeight(float h)
		=> Math.Min(Math.Max(minHeight, h), target.Parent.DrawHeight - minFreeSpace);

	protected override void OnDragEnd(DragEndEvent e) { }

	public override bool HandlePositionalInput => true;
}
