/*
 * Holds the fixed palette for the Belle widgets as static read-only properties. Most are solid
 * Colour4 values given as 0–255 channels, and a few are ColourInfo vertical gradients built from
 * pairs of those colours. Each property is expression-bodied, so every read builds its value
 * afresh rather than returning a stored field.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;

namespace MahoLator.Game.Graphics.Belle
{
    public static class BelleColors
    {
        public static Colour4 Background => new Colour4(0, 0, 0, 255);
        public static Colour4 Text => new Colour4(255, 255, 255, 255);

        public static Colour4 BarDark => new Colour4(15, 15, 15, 255);
        public static Colour4 BarLight => new Colour4(42, 42, 42, 255);
        public static Colour4 BarShadow => new Colour4(63, 63, 63, 255);

        public static Colour4 TickerDark => new Colour4(25, 25, 25, 255);
        public static Colour4 TickerLight => new Colour4(63, 63, 63, 255);
        public static Colour4 TickerShadow => new Colour4(107, 107, 107, 255);

        public static Colour4 ButtonBodyTop => new Colour4(68, 68, 68, 255);
        public static Colour4 ButtonBodyBottom => new Colour4(28, 28, 28, 255);
        /// <summary>
        /// The unpressed fill runs from the lighter grey at the top to near-black at the bottom.
        /// </summary>
        public static ColourInfo ButtonBody => ColourInfo.GradientVertical(ButtonBodyTop, ButtonBodyBottom);

        public static Colour4 ButtonBorderTop => new Colour4(116, 116, 116, 255);
        public static Colour4 ButtonBorderBottom => new Colour4(4, 4, 4, 255);

        /// <summary>
        /// The pressed colours are blue and reverse the light order, darker at the top and lighter
        /// at the bottom, so a pressed button reads as sunken. The top colour has the same channels
        /// as SelectionDark.
        /// </summary>
        public static Colour4 ButtonBodyTopPressed => new Colour4(53, 92, 167, 255);
        public static Colour4 ButtonBodyBottomPressed => new Colour4(77, 141, 202, 255);
        public static ColourInfo ButtonBodyPressed => ColourInfo.GradientVertical(ButtonBodyTopPressed, ButtonBodyBottomPressed);

        public static Colour4 ButtonBorderTopPressed => new Colour4(87, 120, 181, 255);

        public static Colour4 SelectionDark => new Colour4(53, 92, 167, 255);
        public static Colour4 SelectionLight => new Colour4(76, 140, 202, 255);
        /// <summary>
        /// Selection uses the same dark-over-light blue ordering as the pressed button body.
        /// </summary>
        public static ColourInfo Selection => ColourInfo.GradientVertical(SelectionDark, SelectionLight);

        /// <summary>
        /// This is SelectionLight at half opacity. Hover fades it from that half alpha at the top
        /// to fully transparent at the bottom.
        /// </summary>
        public static Colour4 HoverAccent => SelectionLight.Opacity(0.5f);
        public static ColourInfo Hover => ColourInfo.GradientVertical(HoverAccent, HoverAccent.Opacity(0));

        public static Colour4 AlertBackground => new Colour4(27, 27, 27, 255);

        public static Colour4 AlertHeaderTop => new Colour4(55, 55, 55, 255);
        public static Colour4 AlertHeaderBorder => new Colour4(83, 83, 83, 255);

        public static Colour4 AlertShadow => new Colour4(15, 15, 15, 255);
        public static Colour4 HeaderAccent => new Colour4(71, 145, 220, 255);

        public static Colour4 TextFieldOutline => new Colour4(174, 174, 174, 255);

        public static Colour4 MenuTopBorder => new Colour4(100, 100, 100, 255);
        public static Colour4 MenuTop => new Colour4(73, 73, 73, 255);
        public static Colour4 MenuBody => new Colour4(45, 45, 45, 255);
        public static Colour4 MenuShadow => new Colour4(24, 24, 24, 255);
    }
}
