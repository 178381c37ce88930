/*
 * Shows a centred horizontal row of three icon-and-number groups for the error, warning and info
 * counts, sized to fit its contents. The groups always appear in that order. A count of zero turns
 * both the icon and the number grey and uses the light font, so only levels that have issues stand
 * out.
 */
using MahoLator.Game.Graphics.Belle;
using MahoTrans.Abstractions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Ui.Loader.Components
{
    public partial class IssuesCounter : FillFlowContainer
    {
        public IssuesCounter(int errors, int warnings, int infos)
        {
            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;
            AutoSizeAxes = Axes.Both;
            Direction = FillDirection.Horizontal;

            AddRange(createGroup(MTLogLevel.Error, errors));
            AddRange(createGroup(MTLogLevel.Warning, warnings));
            AddRange(createGroup(MTLogLevel.Info, infos));
        }

        /// <summary>
        /// Returns the icon and its number as separate drawables, so the caller adds them straight
        /// into the horizontal flow.
        /// </summary>
        private static Drawable[] createGroup(MTLogLevel type, int count)
        {
            return
            [
                new SpriteIcon
                {
                    // Icon colour and glyph come from extension methods on the log level, which
                    // keeps each level's look in one place.
                    Colour = count == 0 ? Colour4.Gray : type.GetColor(),
                    Icon = type.GetIcon(),
                    Size = new Vector2(20),
                },
                new SpriteText
                {
                    Colour = count == 0 ? Colour4.Gray : Colour4.White,
                    Font = count == 0 ? BelleFonts.LightNokiaSans : BelleFonts.BoldNokiaSans,
                    Text = count.ToString(),
                    Margin = new MarginPadding { Left = 5, Right = 10 },
                }
            ];
        }
    }
}
