/*
 * Shows a 300-pixel translucent circle with a Wi-Fi icon and a "Connect to internet" label, both
 * animated on repeating loops until the owner removes it.
 */
using MahoLator.Game.Graphics.Belle;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Utils;
using osuTK;
using osuTK.Graphics;

namespace MahoLator.Game.Graphics.Toasts;

#nullable enable

public partial class NoNetworkIcon : CircularContainer
{
    private readonly SpriteIcon icon;
    private readonly SpriteText text;
    /// <summary>
    /// The tint is 20% of the way from OrangeRed toward White.
    /// </summary>
    private readonly Colour4 red = Interpolation.ValueAt(0.2, Colour4.OrangeRed, Colour4.White, 0, 1);

    public NoNetworkIcon()
    {
        Size = new Vector2(300);
        Masking = true;
        Anchor = Anchor.Centre;
        Origin = Anchor.Centre;
        AddInternal(new Box
        {
            Colour = Colour4.Black,
            RelativeSizeAxes = Axes.Both,
            Alpha = 0.5f
        });
        AddInternal(icon = new SpriteIcon
        {
            Anchor = Anchor.Centre,
            Origin = Anchor.Centre,
            Icon = FontAwesome.Solid.Wifi,
            Size = new Vector2(100),
            Colour = red,
            Y = -30
        });
        AddInternal(text = new SpriteText
        {
            Text = "Connect to internet",
            Font = BelleFonts.BoldNokiaSans.With(size: 30),
            Anchor = Anchor.Centre,
            Origin = Anchor.Centre,
            Y = 40,
        });
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        // Pulses the icon to yellow and back, one cycle every 2000 ms, repeating until the
        // drawable is removed.
        icon.FadeColour(Colour4.Yellow, 1000, Easing.OutExpo).Then().FadeColour(red, 1000, Easing.OutExpo).Loop();
        // Blinks the label out for 100 ms and back over 400 ms, then holds 3000 ms, giving a 3500
        // ms loop.
        text.FadeOut(100, Easing.InSine).Then().FadeIn(400).Then(3000).Loop();
    }
}
