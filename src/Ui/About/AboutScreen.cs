/*
 * Builds an about page with a parallax background that follows its own scroll position. The
 * constructor creates the layers and keeps references to them. Loading then fills the scrolled
 * flow with sections and a footer, and places four rotating cogs on the background layer. Each
 * frame, Update reads the scroll container's position and extent. It uses them to move the cog
 * layer and the wallpaper at slower rates than the content, which gives the sense of depth.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Screens;
using osuTK;

namespace MahoLator.Game.Ui.About
{
    public partial class AboutScreen : osu.Framework.Screens.Screen
    {
        /// <summary>
        /// Holds only the cogs; Update sets its Y from the scroll position, so it is a plain
        /// container rather than part of the scrolled content.
        /// </summary>
        private readonly Container screenBackground;
        private readonly FillFlowContainer content;
        /// <summary>
        /// Update reads Current and AvailableContent from this container every frame to drive both
        /// parallax layers.
        /// </summary>
        private readonly MLScrollContainer scroll;
        /// <summary>
        /// Its Y is relative to the screen height, so Update keeps it between 0 and -0.2, which is
        /// exactly the extra 0.2 of its height.
        /// </summary>
        private readonly NetworkSprite wallpaper;

        public AboutScreen()
        {
            // Back to front: the wallpaper, the cogs layer that Update moves at half the scroll
            // speed, the scrolled content, then the back button. The wallpaper is 1.2 screens
            // tall, so it can rise by 0.2. The global bindings let Return leave as on other screens.
            InternalChild = new GlobalKeyBindings
            {
                RelativeSizeAxes = Axes.Both,
                Children = new Drawable[]
                {
                    wallpaper = new NetworkSprite("https://assets.example/ml/about/wallpaper.jpg")
                    {
                        RelativeSizeAxes = Axes.Both,
                        RelativePositionAxes = Axes.Y,
                        Height = 1.2f,
                    },
                    screenBackground = new Container { RelativeSizeAxes = Axes.Both },
                    scroll = new MLScrollContainer
                    {
                        RelativeSizeAxes = Axes.Both,
                        Child = content = new FillFlowContainer
                        {
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Direction = FillDirection.Vertical,
                        },
                    },
                    new BelleAppBarButtonWithBind<GlobalAction>(GlobalAction.Return)
                    {
                        Icon = FontAwesome.Solid.ChevronCircleLeft,
                        Text = "Return back",
                        Action = () => this.Exit(),
                        X = 10,
                        Y = 10,
                        TooltipAnchor = Anchor.TopLeft,
                    },
                },
            };
        }

        /// <summary>
        /// Sections are added in display order, because the vertical flow stacks its children from
        /// top to bottom in the order they are added.
        /// </summary>
        [BackgroundDependencyLoader]
        private void load()
        {
            content.Add(new MahoLator.Game.Ui.About.Components.HeaderSection());
            content.Add(new Components.SectionHeader { Text = "Creator" });
            content.Add(new Components.MajorContributorPanel("Sam Example", "Alex Sample",
                ["samdev42", "sam_example"],
                "sam.jpg", "nmania & MahoMaps developer, osu! contributor", "Lead programmer",
                [
                    ("Telegram", "https://chat.example/sam_example"),
                    ("VK", "https://social.example/samdev42"),
                ], [
                    ("GitHub", "https://code.example/samdev42"),
                    ("TG dev blog", "https://chat.example/sam_example_dev"),
                    ("TG private channel", "https://chat.example/private_channel"),
                    ("osu!", "https://osu.example/users/0"),
                ]));
            content.Add(new Components.SectionHeader { Text = "Staff" });
            content.Add(new Components.StaffSection());

            // The 600 top margin leaves empty space after the staff section, so the background
            // cogs are visible before the fixed 800×400 footer image, which is centred
            // horizontally.
            content.Add(new Container
            {
                Margin = new MarginPadding { Top = 600, Bottom = 200 },
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Child = new NetworkSprite("https://assets.example/ml/about/footer.jpg")
                {
                    Size = new Vector2(800, 400),
                    SpriteFillMode = FillMode.Stretch,
                    Anchor = Anchor.TopCentre,
                    Origin = Anchor.TopCentre,
                }
            });

            // Every cog is anchored to the bottom centre with a large positive Y, so it starts
            // below the visible area. It rises into view only as the cog layer moves up at half
            // the scroll speed. For example, this one needs about 1800 of scroll before it has
            // moved up 900.
            screenBackground.Add(new Components.RotatingCog()
            {
                Anchor = Anchor.BottomCentre,
                Y = 900,
                X = -10,
                Multiplier = 0.1f,
            });
            // Each pair of cogs uses multipliers of opposite sign.
            screenBackground.Add(new Components.RotatingCog()
            {
                Anchor = Anchor.BottomCentre,
                Y = 1065,
                X = -110,
                Rotation = 30,
                Multiplier = -0.1f,
            });
            // This cog and the next are the same size and height and sit at mirrored X offsets of
            // ±100.
            screenBackground.Add(new Components.RotatingCog()
            {
                Anchor = Anchor.BottomCentre,
                Y = 1700,
                X = +100,
                Scale = new Vector2(2),
                Multiplier = 0.05f,
            });
            screenBackground.Add(new Components.RotatingCog()
            {
                Anchor = Anchor.BottomCentre,
                Y = 1700,
                X = -100,
                Scale = new Vector2(2),
                Multiplier = -0.05f,
            });
        }

        protected override void Update()
        {
            base.Update();
            // The layer moves at half the scroll speed, so a scroll of 400 shifts the cogs up by
            // 200.
            screenBackground.Y = -scroll.Current / 2;
            // extraScroll is how far the scroll can go past the wallpaper's height. When it is zero or
            // less, the wallpaper stays put, which also avoids dividing by zero.
            var extraScroll = scroll.AvailableContent - wallpaper.DrawHeight;
            if (extraScroll > 0)
            {
                // Clamping keeps overscroll from pushing the wallpaper outside its 0 to 0.2 range.
                // For example, with 3000 available and a wallpaper 1200 tall, extraScroll is 1800.
                // A scroll of 900 then gives 0.5 × 0.2 = 0.1, so the wallpaper moves up a tenth of
                // the screen height.
                var offset = Math.Clamp(scroll.Current, 0, extraScroll) / extraScroll * 0.2f;
                wallpaper.Y = -offset;
            }
        }
    }
}
