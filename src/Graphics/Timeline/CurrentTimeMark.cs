/*
 * Draws an orange-red marker for the current cycle: a 4px vertical line, a 28px header bar, a
 * diamond pointer under the header, and a black label showing the cycle number divided by 1024.
 * Each frame it refreshes the label from the optional JvmWrapper. When built with managePosition
 * and a DrawableTimeline can be resolved, it also moves itself to that timeline's X for the cycle.
 * Both dependencies may be null, so the mark still loads outside a timeline.
 */
using MahoLator.Game.Graphics.Belle;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Graphics.Timeline;

public partial class CurrentTimeMark : CompositeDrawable
{
    /// <summary>
    /// When false, X is left to the parent and Update only refreshes the label.
    /// </summary>
    private readonly bool managePosition;

    public CurrentTimeMark(bool managePosition)
    {
        this.managePosition = managePosition;
        var color = osu.Framework.Graphics.Colour4.OrangeRed;

        Anchor = osu.Framework.Graphics.Anchor.TopLeft;
        // A TopCentre origin puts the centre of the vertical line exactly at X, so the line sits
        // on the tick position.
        Origin = osu.Framework.Graphics.Anchor.TopCentre;
        RelativeSizeAxes = osu.Framework.Graphics.Axes.Y;
        // Height follows the parent while width comes from the children, which in practice means
        // the label container.
        AutoSizeAxes = osu.Framework.Graphics.Axes.X;
        AddInternal(new Box
        {
            Colour = color,
            RelativeSizeAxes = osu.Framework.Graphics.Axes.Y,
            Width = 4,
            Anchor = osu.Framework.Graphics.Anchor.TopCentre,
            Origin = osu.Framework.Graphics.Anchor.TopCentre
        });
        // The header bar stretches across the mark's width, behind the label.
        AddInternal(new Box
        {
            Colour = color,
            Height = 28,
            RelativeSizeAxes = osu.Framework.Graphics.Axes.X,
            Anchor = osu.Framework.Graphics.Anchor.TopCentre,
            Origin = osu.Framework.Graphics.Anchor.TopCentre
        });
        // A 14px square turned 45 degrees around its centre at Y = 28 forms a pointer hanging from
        // the bottom edge of the header.
        AddInternal(new Box
        {
            Colour = color,
            Anchor = osu.Framework.Graphics.Anchor.TopCentre,
            Origin = osu.Framework.Graphics.Anchor.Centre,
            Y = 28,
            Rotation = 45,
            Size = new Vector2(14),
            EdgeSmoothness = new Vector2(1),
        });
        AddInternal(new Container
        {
            Padding = new osu.Framework.Graphics.MarginPadding(2),
            Anchor = osu.Framework.Graphics.Anchor.TopCentre,
            Origin = osu.Framework.Graphics.Anchor.TopCentre,
            Height = 28,
            AutoSizeAxes = osu.Framework.Graphics.Axes.X,
            Children =
            [
                new Box
                {
                    RelativeSizeAxes = osu.Framework.Graphics.Axes.Both,
                    Colour = osu.Framework.Graphics.Colour4.Black,
                },
                bunch = new SpriteText
                {
                    Text = "???",
                    Margin = new osu.Framework.Graphics.MarginPadding(2),
                    Font = BelleFonts.WireframeDigits,
                }
            ]
        });
    }

    /// <summary>
    /// Assigned inside the constructor's initializer; it keeps "???" until a JvmWrapper is
    /// available.
    /// </summary>
    private readonly SpriteText bunch;

    [Resolved(canBeNull: true)] private JvmWrapper jvm { get; set; }

    [Resolved(canBeNull: true)] private DrawableTimeline timeline { get; set; }

    protected override void Update()
    {
        if (jvm != null)
        {
            // The cycle number is divided by 1024 and padded to four digits, so 2048 shows "0002"
            // and 1048576 shows "1024"; larger values just show more digits.
            bunch.Text = $"{jvm.Jvm.CycleNumber / 1024:0000}";

            if (timeline != null && managePosition)
            {
                // TickToX applies the same division by 1024, then the zoom and the 30px left
                // margin.
                X = timeline.TickToX((ulong)jvm.Jvm.CycleNumber);
            }
        }
    }
}
