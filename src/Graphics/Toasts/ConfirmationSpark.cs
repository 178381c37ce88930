/*
 * Plays a one-second success burst and then removes itself, so callers only add it, set Position,
 * and let it clean up. The load method builds three layers in order: a black circle that flashes
 * in 100 ms and fades over 400 ms, forty green dots that fly outward, and a check mark. Each child
 * starts hidden with an instant FadeOut so its fade-in is visible. The icon is added last so it
 * draws above the dots.
 */
using System;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Graphics.Toasts;

#nullable enable

public partial class ConfirmationSpark : CompositeDrawable
{
    public ConfirmationSpark()
    {
        // The centre origin makes the assigned Position the middle of the burst.
        Origin = Anchor.Centre;
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        var icon = new SpriteIcon
        {
            Icon = FontAwesome.Solid.Check,
            Colour = Colour4.Lime,
            Anchor = Anchor.Centre,
            Origin = Anchor.Centre,
            Size = new Vector2(30),
        };

        var intensity = new Circle
        {
            Anchor = Anchor.Centre,
            Origin = Anchor.Centre,
            Colour = Colour4.Black,
            Size = new Vector2(60),
            MaskingSmoothness = 20
        };
        AddInternal(intensity);
        intensity.FadeOut().Then()
            .FadeIn(100, Easing.InSine).Then()
            .FadeOut(400);

        for (int i = 0; i < 40; i++)
        {
            var spark = new Circle
            {
                Anchor = Anchor.Centre,
                Origin = Anchor.Centre,
                Colour = Colour4.Lime,
                Size = new Vector2(5),
                MaskingSmoothness = 3
            };
            // Rotating the unit Y vector by a random angle in [0, 2π) gives a unit vector in a
            // random direction.
            var vec = Vector2.UnitY.Transform(Matrix3.CreateRotationZ((float)(Random.Shared.NextDouble() * Math.PI * 2)));
            AddInternal(spark);
            // Next(30, 50) excludes 50, so each dot travels 30 to 49 pixels over 700 ms.
            spark.MoveTo(vec * Random.Shared.Next(30, 50), 700);
            spark.FadeOut().Then()
                .FadeIn(200, Easing.InSine).Then()
                .FadeOut(300 + Random.Shared.Next(200));
        }

        AddInternal(icon);
        // The instant scale to 1.3 before fade-in makes the check mark appear enlarged and shrink
        // to normal size over 200 ms.
        icon.FadeOut().Then()
            .ScaleTo(1.30f).Then()
            .FadeIn(200, Easing.InSine).Then()
            .ScaleTo(1f, 200, Easing.InSine).Then()
            .FadeOut(300);

        // The delay of 1000 ms outlasts every transform above, the longest being 700 ms, so
        // nothing is cut off when the burst is removed.
        Scheduler.AddDelayed(() =>
        {
            Expire();
        }, 1000);
    }
}
