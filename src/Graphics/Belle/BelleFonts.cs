/*
 * Named FontUsage presets for the Belle widgets: two NokiaSans weights and two S60ZDIGI digit
 * fonts, one of them fixed-width.
 */
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Graphics.Belle
{
    public static class BelleFonts
    {
        public static FontUsage LightNokiaSans => new(@"NokiaSans", weight: "Light");

        public static FontUsage BoldNokiaSans => new(@"NokiaSans");

        public static FontUsage WireframeDigits => new(@"S60ZDIGI");

        public static FontUsage WireframeFixedDigits => new(@"S60ZDIGI", fixedWidth: true);
    }
}
