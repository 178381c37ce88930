/*
 * Draws one pause condition as a 20-pixel-tall, full-width row. The row shows an icon chosen by
 * the condition's concrete type, followed by the condition's ToString text, which is also the
 * row's tooltip.
 */
using JetBrains.Annotations;
using MahoLator.Game.Graphics.Debugger.Conditions;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Graphics.Debugger {
	public class ConditionEntry : CompositeDrawable, IHasTooltip {
		/// <summary>
		/// Turning on positional input lets the row receive hover, so its tooltip can appear.
		/// </summary>
		public override bool HandlePositionalInput => true;

		public ConditionEntry(IPauseCondition cond) {
			RelativeSizeAxes = osu.Framework.Graphics.Axes.X;
			Height = 20;
			var icon = new SpriteIcon {
				Icon = cond switch {
					ClassCondition => FontAwesome.Brands.Java,
					MethodCondition => FontAwesome.Solid.Code,
					VirtualCondition => FontAwesome.Solid.Bullhorn,
					_ => default,
				},
				Size = new Vector2(16),
				Y = 2,
				X = 2
			};
			AddInternal(icon);
			string text = cond.ToString();
			AddInternal(new SpriteText { Text = text, X = 20 });
			TooltipText = text;
		}

		public LocalisableString TooltipText { get; init; }
	}
}
