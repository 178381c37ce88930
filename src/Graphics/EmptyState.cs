/*
 * Builds a centred placeholder block, half the parent's width and as tall as its content, showing
 * a large bold accent-coloured title above a lighter wrapped message.
 */
using MahoLator.Game.Graphics.Belle;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Graphics
{
    public partial class EmptyState : FillFlowContainer
    {
        public EmptyState(LocalisableString title, string text)
        {
            RelativeSizeAxes = Axes.X;
            Width = 0.5f;
            AutoSizeAxes = Axes.Y;
            // Anchoring and origin at the centre keep the block in the middle of whatever
            // container holds it.
            Anchor = Origin = Anchor.Centre;
            Spacing = new Vector2(20);
            Add(new SpriteText
            {
                Anchor = Anchor.TopCentre,
                Origin = Anchor.TopCentre,
                Font = BelleFonts.BoldNokiaSans.With(size: 45),
                Colour = BelleColors.HeaderAccent,
                Text = title
            });
            // The text flow fills the block's width, so the message wraps at half the parent's
            // width and each line is centred.
            Add(new TextFlowContainer(s => s.Font = BelleFonts.LightNokiaSans.With(size: 25))
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Anchor = Anchor.TopCentre,
                Origin = Anchor.TopCentre,
                TextAnchor = Anchor.TopCentre,
                Text = text
            });
        }
    }
}
