/*
 * Lets a window be dragged and resized inside its parent. A drag that starts while the resize
 * handle is hovered resizes the window, and any other drag moves it. Each frame the size is capped
 * to the parent's child size.
 */
using System;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using osuTK;
using osuTK.Input;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class RunnerWindowBase : Container<Drawable>
{
	private readonly WindowResizeHandle resizeHandle = new();
	private bool resize = false;

	protected override void LoadComplete()
	{
		base.LoadComplete();

		AddInternal(resizeHandle);
	}

	protected override void Update()
	{
		base.Update();

		var maxWidth = Parent.ChildSize.X;
		var maxHeight = Parent.ChildSize.Y;
		if (Width > maxWidth) Width = maxWidth;
		if (Height > maxHeight) Height = maxHeight;
	}

	protected override bool OnDragStart(DragStartEvent e)
	{
		resize = resizeHandle.IsHovered;
		return true;
	}

	protected override void OnDrag(DragEvent e)
	{
		base.OnDrag(e);

		Vector2 newPos;
		var padding = Parent.ChildSize / 2;

		if (resize)
		{
			var delta = e.Delta;
			// Below 400 wide or 300 high, shrinking deltas on that axis are dropped, so the drag
			// can only grow it.
			if (Size.X < 400) delta.X = Math.Max(delta.X, 0);
			if (Size.Y < 300) delta.Y = Math.Max(delta.Y, 0);
			// For a centre-origin window, moving by half the growth keeps the opposite edge in
			// place while the dragged edge follows the cursor.
			newPos = Position + delta / 2;
			Size += delta;
		}
		else
		{
			newPos = Position + e.Delta;
		}

		// The position is clamped to ±half the parent size, so a centre-anchored window's origin
		// stays inside the parent.
		newPos.X = Math.Clamp(newPos.X, -padding.X, padding.X);
		newPos.Y = Math.Clamp(newPos.Y, -padding.Y, padding.Y);
		Position = newPos;
	}

	/// <summary>
	/// Accepting the left button lets a drag begin, and other buttons pass through.
	/// </summary>
	protected override bool OnMouseDown(MouseDownEvent e) => e.Button == MouseButton.Left;

	protected override bool OnMouseMove(MouseMoveEvent e) => true;

	protected override bool OnHover(HoverEvent e) => true;
}
