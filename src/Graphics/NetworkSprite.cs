/*
 * Loads a remote image in the background, showing a spinner and a looping diagonal light sweep
 * until it arrives. A failed load reports the outage through the optional toasts container and
 * tries again two seconds later, for as long as it keeps failing. The first success reports the
 * network as fine, fades the image in, and removes both placeholders.
 */
using osu.Framework.Allocation;
using osu.Framework.Audio;
using osu.Framework.Audio.Sample;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Effects;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.Textures;
using osu.Framework.Threading;
using osuTK;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.IO;

namespace MahoLator.Game.Graphics
{
    public partial class NetworkSprite : CompositeDrawable
    {
        private readonly string url;
        /// <summary>
        /// Read on every load attempt, so a change made before a retry applies to the next image.
        /// </summary>
        public FillMode SpriteFillMode = FillMode.Fill;

        [Resolved]
        private IToastsContainer? toasts { get; set; }

        public NetworkSprite(string url)
        {
            this.url = url;
            Masking = true;
        }

        /// <summary>
        /// The `new` properties make the container's masking and edge-effect settings publicly
        /// settable on this sprite.
        /// </summary>
        public new float CornerExponent
        {
            get => base.CornerExponent;
            set => base.CornerExponent = value;
        }

        public new float CornerRadius
        {
            get => base.CornerRadius;
            set => base.CornerRadius = value;
        }

        public new EdgeEffectParameters EdgeEffect
        {
            get => base.EdgeEffect;
            set => base.EdgeEffect = value;
        }

        private readonly BelleLoadingSpinner spinner = new BelleLoadingSpinner();
        private Container? splash;

        [BackgroundDependencyLoader]
        private void load()
        {
            // The stripe is 200 wide in absolute units, twice the parent's height, and tilted 20°,
            // so its ends stay past the top and bottom edges as it sweeps across.
            splash = new Container
            {
                RelativeSizeAxes = Axes.Y,
                RelativePositionAxes = Axes.Both,
                X = -1,
                Height = 2,
                Width = 200f,
                Anchor = Anchor.Centre,
                Origin = Anchor.Centre,
                Alpha = 0.3f,
                Rotation = 20f,
                Children = new[]
                {
                    new Box()
                    {
                        // Three boxes form the band: a 40% ramp from transparent to white, a solid
                        // 20% centre, and a 40% ramp back to transparent.
                        RelativeSizeAxes = Axes.Both,
                        Width = 0.4f,
                        Colour = ColourInfo.GradientHorizontal(Colour4.White.MultiplyAlpha(0), Colour4.White),
                    },
                    new Box()
                    {
                        RelativeSizeAxes = Axes.Both,
                        Colour = Colour4.White,
                        Width = 0.2f,
                        Anchor = Anchor.TopCentre,
                        Origin = Anchor.TopCentre,
                    },
                    new Box()
                    {
                        RelativeSizeAxes = Axes.Both,
                        Width = 0.4f,
                        Colour = ColourInfo.GradientHorizontal(Colour4.White, Colour4.White.MultiplyAlpha(0)),
                        Anchor = Anchor.TopRight,
                        Origin = Anchor.TopRight,
                    },
                }
            };

            AddInternal(splash);
            AddInternal(spinner);

            // Jumps to just past the left edge, eases to just past the right over 1.5 seconds, and
            // repeats until the stripe is removed.
            splash.MoveToX(-1.1f).Then().MoveToX(1.1f, 1500, Easing.InOutCubic).Loop();

            tryLoad();
        }

        private void tryLoad()
        {
            LoadComponentAsync(new Image(url) { FillMode = SpriteFillMode }, x =>
            {
                // A null texture counts as a failed fetch; the unused image is disposed before a
                // new attempt is scheduled.
                if (x.Texture == null)
                {
                    x.Dispose();
                    toasts?.NotifyNoNetwork();
                    // The false argument makes this a one-shot delay; each failure schedules
                    // exactly one further attempt.
                    Scheduler.AddDelayed(tryLoad, 2000, false);
                    return;
                }

                toasts?.NotifyNetworkOk();
                AddInternal(x);
                x.FadeIn(250);
                // Expire removes the spinner once its fade-out has finished, while the stripe is
                // removed at once.
                spinner.FadeOut(250).Expire();
                splash?.RemoveAndDisposeImmediately();
                splash = null;
            });
        }

        [LongRunningLoad]
        private partial class Image : Sprite
        {
            private readonly string url;

            public Image(string url)
            {
                this.url = url;
                RelativeSizeAxes = Axes.Both;
                Size = new Vector2(1);
                Anchor = Anchor.Centre;
                Origin = Anchor.Centre;
                FillMode = FillMode.Fill;
                // Starts invisible so it only appears through the fade-in after a successful load.
                Alpha = 0;
            }

            [BackgroundDependencyLoader]
            private void load(RetryingLargeTextureStore ts)
            {
                Texture = ts.Get(url);
            }
        }
    }
}
