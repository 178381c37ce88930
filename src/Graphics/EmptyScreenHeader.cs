/*
 * Draws a fixed 70 px header bar across the full width, with the title text and two icon-only
 * buttons laid over a bar body; this class defines no input handling for them.
 */
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Bodies;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Graphics;

public partial class EmptyScreenHeader : CompositeDrawable
{
    /// <summary>
    /// Title X position, to the right of the two 50 px buttons placed at X 10 and 70, the second of
    /// which ends at 120.
    /// </summary>
    private const float screen_name_x = 130;

    public EmptyScreenHeader()
    {
        RelativeSizeAxes = Axes.X;

        Height = 70;

        InternalChildren = new Drawable[]
        {
            new BelleBarBody
            {
                RelativeSizeAxes = Axes.Both
            },
            new SpriteText
            {
                Font = BelleFonts.BoldNokiaSans.With(size: 40),
                Text = "MahoLator",
                X = screen_name_x,
                Y = 5
            },
            new FakeButton(FontAwesome.Solid.ChevronCircleLeft)
            {
                X = 10,
                Y = 10
            },
            new FakeButton(FontAwesome.Solid.PlusCircle)
            {
                X = 70,
                Y = 10
            }
        };
    }

    private partial class FakeButton : CompositeDrawable
    {
        /// <summary>
        /// A 50 px square showing the icon centred at 60 percent of its size; it defines no click
        /// handling.
        /// </summary>
        public FakeButton(IconUsage icon)
        {
            Size = new Vector2(50);

            InternalChild = new SpriteIcon
            {
                Icon = icon,
                Size = new Vector2(0.6f),
                RelativeSizeAxes = Axes.Both,
                Anchor = Anchor.Centre,
                Origin = Anchor.Centre
            };
        }
    }
}
