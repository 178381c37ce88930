/*
 * Defines two status icons for the runner. StateIcon shows a fixed icon with a tooltip.
 * StrictStateIcon polls the JVM and midlet every frame and shows nothing, a lime check in strict
 * mode, or a blinking cross when the JVM state is undefined. A broken state takes priority over
 * strict mode.
 */
using System;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class StateIcon : SpriteIcon, IHasTooltip
{
	public StateIcon(IconUsage icon, LocalisableString tooltip)
	{
		Icon = icon;
		TooltipText = tooltip;
		Size = new Vector2(18);
		Margin = new MarginPadding(6) { Left = 16 };
	}

	public LocalisableString TooltipText { get; }
}

public partial class StrictStateIcon : SpriteIcon, IHasTooltip
{
	private enum State : byte { Default = 1, Strict = 2, Broken = 3 }
	/// <summary>
	/// lastState starts at 0, which matches no member, so the first Update always applies a state.
	/// </summary>
	private State lastState;

	public StrictStateIcon()
	{
		// This keeps the icon updating while it is empty in the Default state.
		AlwaysPresent = true;
	}

	[Resolved]
	private RuntimeMIDletInfo midlet { get; set; } = null!;

	[Resolved]
	private JvmWrapper jvm { get; set; } = null!;

	public LocalisableString TooltipText { get; set; }

	protected override void Update()
	{
		State state;
		if (jvm.UndefinedState) state = State.Broken;
		else if (midlet.StrictMode) state = State.Strict;
		else state = State.Default;

		if (lastState != state)
		{
			switch (state)
			{
				case State.Default:
					// Clearing the icon, tooltip, size and margin makes the icon take no space.
					Icon = default;
					TooltipText = default;
					Size = default;
					Margin = default;
					break;
				case State.Strict:
					Icon = FontAwesome.Solid.Check;
					Colour = Colour4.Lime;
					TooltipText = "Running in strict mode";
					Size = new Vector2(18);
					Margin = new MarginPadding(6) { Left = 16 };
					break;
				case State.Broken:
					Icon = FontAwesome.Solid.Times;
					Colour = Colour4.OrangeRed;
					TooltipText = "JVM may be corrupted. Restart the application.";
					Size = new Vector2(18);
					Margin = new MarginPadding(6) { Left = 16 };
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			lastState = state;
		}

		if (lastState == State.Broken)
		{
			// It blinks on a 1.5 s cycle, OrangeRed for the first 750 ms and White for the rest,
			// so at 2000 ms t = 500 and it shows OrangeRed.
			var t = Clock.CurrentTime % 1500;
			Colour = t < 750 ? Colour4.OrangeRed : Colour4.White;
		}
	}
}
