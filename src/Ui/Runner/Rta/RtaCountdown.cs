/*
 * Counts down a fixed number of seconds, showing the remaining time as text and as a shrinking
 * ring, then expires itself and invokes the completion callback. The first Update only records the
 * start time from the drawable's clock and shows the full value; each later frame derives the
 * remaining time from that start. While it is present it reports key, joystick and tablet-button
 * events as handled, so they do not propagate to other handlers.
 */
using System;
using MahoLator.Game.Graphics.Belle;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Effects;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Input.Events;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Rta;

public partial class RtaCountdown : CircularContainer{
    private readonly Action onDone;
    private readonly SpriteText text;
    /// <summary>
    /// Null until the first Update runs; it then holds the clock time the countdown began at.
    /// </summary>
    private double? start = null;
    private readonly CircularProgress circ;
    /// <summary>
    /// Whole seconds; Update converts it to milliseconds to compare with the clock.
    /// </summary>
    private const int duration = 2;

    public RtaCountdown(Action onDone){
        this.onDone = onDone;
        Anchor = Origin = Anchor.Centre;
        Masking = true;
        Size = new(150);
        EdgeEffect = new(){
            Colour = Colour4.White,
            Type = EdgeEffectType.Glow,
            Radius = 100,
        };
        Add(new Box(){
            RelativeSizeAxes = Axes.Both,
            Colour = Colour4.Black,
        });
        Add(circ = new CircularProgress(){
            RoundedCaps = false,
            InnerRadius = 0.2f,
            Size = new(125),
            Anchor = Anchor.Centre,
            Origin = Anchor.Centre,
            Colour = Colour4.White,
        });
        Add(text = new SpriteText(){
            Anchor = Anchor.Centre,
            Origin = Anchor.Centre,
            Font = BelleFonts.WireframeDigits.With(size: 40),
        });
    }

    protected override void Update(){
        if(start is null){
            circ.Progress = 1d;
            text.Text = $"{duration}.00";
            start = Clock.CurrentTime;
        } else{
            // Milliseconds remaining, e.g. with duration 2 and 500 ms elapsed: 2000 - 500 = 1500,
            // shown as "1.50" with progress 0.75.
            var left = duration * 1000d - (Clock.CurrentTime - start.Value);
            // Once the time runs out, the countdown expires and calls onDone, and the return skips
            // refreshing the text and ring for that frame.
            if(left < 0){
                Expire();
                onDone();
                return;
            }
            text.Text = $"{left/1000d:0.00}";
            circ.Progress = left / (duration * 1000d);
        }
    }

    protected override bool OnKeyDown(KeyDownEvent e) => true;

    protected override bool OnJoystickPress(JoystickPressEvent e) => true;

    protected override bool OnJoystickAxisMove(JoystickAxisMoveEvent e) => true;

    protected override bool OnTabletAuxiliaryButtonPress(TabletAuxiliaryButtonPressEvent e) => true;
}
