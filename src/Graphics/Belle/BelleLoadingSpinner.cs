/*
 * Draws a spinning ring as a loading indicator. It is a masked 100-unit circle whose 10-unit
 * border fades toward one corner, and it rotates every frame so the faded part travels round the
 * ring.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osuTK;

namespace MahoLator.Game.Graphics.Belle
{
    public partial class BelleLoadingSpinner : CompositeDrawable
    {
        public BelleLoadingSpinner()
        {
            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;

            Size = new Vector2(100);
            // A radius of half the 100 size turns the masked square into a circle, and the 10-unit
            // border leaves an 80-unit hole.
            CornerRadius = 50f;
            Masking = true;
            BorderThickness = 10f;
            Rotation = 45;

            // Only the top-left corner gets a different alpha, so the border colour blends away
            // toward that corner.
            BorderColour = new ColourInfo()
            {
                TopLeft = new Colour4(1f, 1f, 1f, -0.75f),
                TopRight = new Colour4(1f, 1f, 1f, 1f),
                BottomLeft = new Colour4(1f, 1f, 1f, 1f),
                BottomRight = new Colour4(1f, 1f, 1f, 1f)
            };

            InternalChildren = new Drawable[]
            {
                new Box
                {
                    Alpha = 0,
                    AlwaysPresent = true,
                    RelativeSizeAxes = Axes.Both,
                }
            };
        }

        protected override void Update()
        {
            base.Update();
            // ElapsedFrameTime is in milliseconds and Rotation is in degrees, so the ring turns
            // one degree per millisecond; a 16.7 ms frame at 60 fps adds about 16.7 degrees.
            Rotation += (float)Clock.ElapsedFrameTime;
        }
    }
}
