/*
 * A slider bar with a rounded gradient track and a nub drawn with the button body, which eases to
 * each new value. The base SliderBar passes the normalised position to UpdateValue, and the nub's
 * relative X turns that straight into a place across the padded width.
 */
using MahoLator.Game.Graphics.Belle.Bodies;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.UserInterface;

namespace MahoLator.Game.Graphics.Belle;

public partial class BelleSliderBar<T> : SliderBar<T> where T : struct, System.IComparable<T>, System.IConvertible, System.IEquatable<T>
{
    private readonly Drawable nub;

    public BelleSliderBar()
    {
        Height = 24;
        // Horizontal padding of 12 is half the 24-wide nub, and the nub has a TopCentre origin, so
        // the nub stays inside the bar at both ends.
        RangePadding = 12;

        // The track is inset 8 units on every side and clipped to rounded corners.
        Add(new Container
        {
            RelativeSizeAxes = Axes.Both,
            Padding = new(8),
            Child = new Container
            {
                RelativeSizeAxes = Axes.Both,
                Masking = true,
                CornerRadius = 4,
                Child = new Box
                {
                    RelativeSizeAxes = Axes.Both,
                    Colour = ColourInfo.GradientVertical(Colour4.Gray, Colour4.LightGray)
                }
            }
        });

        Add(new Container
        {
            RelativeSizeAxes = Axes.Both,
            Padding = new() { Horizontal = 12 },
            Child = nub = new Container
            {
                Origin = Anchor.TopCentre,
                Width = 24,
                Height = 24,
                RelativePositionAxes = Axes.X,
                Children =
                [
                    new BelleButtonBody()
                ]
            }
        });
    }

    protected override void UpdateValue(float value)
    {
        // The value is a fraction of the range: 0 puts the nub centre 12 units from the left, and
        // 0.5 puts it at the middle.
        nub.MoveToX(value, 200, Easing.OutQuint);
    }
}
