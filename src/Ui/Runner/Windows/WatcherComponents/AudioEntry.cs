/*
 * Shows live diagnostics for one media player: play state, loops left, length, current and strict
 * times and the gap between them, refreshed each frame from the MediaModel. In strict mode it
 * compares the real track's running state with the strict state and marks a mismatch in yellow
 * with a warning icon; otherwise strict fields show "-". It subscribes to the model's desync event
 * after loading to flash the time fields, and unsubscribes on dispose.
 */
using System;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Toolkits.Media;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Ui.Runner.Windows.WatcherComponents;

public partial class AudioEntry : BelleLabelWrapper<GridContainer>{
    public readonly MediaModel Model;
    private readonly SpriteText state;
    private readonly SpriteText loopsCount;
    private readonly SpriteText currentTime;
    private readonly SpriteText strictTime;
    private readonly SpriteText strictDesync;
    private readonly SpriteText length;

    public AudioEntry(int id, MediaModel model){
        Model = model;
        RelativeSizeAxes = Axes.X;
        AutoSizeAxes = Axes.Y;
        Label = $"ID: {id}, {model.ContentType}, object: {model.PlayerObject.Index}";
        Add(new GridContainer(){
            RelativeSizeAxes = Axes.X,
            Height = 132,
            Content = new SpriteText[][]{
                [
                    new SpriteText(){
                        Text = "Current / strict state",
                    },
                    state = new SpriteText(),
                ],
                [
                    new SpriteText(){
                        Text = "Loops count",
                    },
                    loopsCount = new SpriteText(){
                        Font = BelleFonts.WireframeDigits
                    },
                ],
                [
                    new SpriteText(){
                        Text = "Length",
                    },
                    length = new SpriteText(){
                        Font = BelleFonts.WireframeDigits,
                    },
                ],
                [
                    new TooltippedText(){
                        Text = "Current time",
                        TooltipText = "Media time, reported by ML audio subsystem.",
                    },
                    currentTime = new SpriteText(){
                        Font = BelleFonts.WireframeDigits
                    },
                ],
                [
                    new TooltippedText(){
                        Text = "Strict time",
                        TooltipText = "Media time, reported back to MIDlet. Tied with current JVM cycle to maintain stability.",
                        RelativeSizeAxes = Axes.X,
                    },
                    strictTime = new SpriteText(){
                        Font = BelleFonts.WireframeDigits
                    },
                ],
                [
                    new TooltippedText(){
                        Text = "Strict desync",
                        TooltipText = "Positive values mean that \"strict\" time is ahead of real, i.e. real audio plays with delay.",
                        RelativeSizeAxes = Axes.X,
                    },
                    strictDesync = new SpriteText(){
                        Font = BelleFonts.WireframeFixedDigits,
                    },
                ],
            },
        });
    }

    protected override void LoadComplete(){
        base.LoadComplete();

        // Subscribed here and removed in Dispose, so the handler pair stays balanced.
        Model.OnStrictDesync += onDesync;
    }

    private static string playing(bool s) => s ? "playing" : "stopped";

    protected override void Update(){
        base.Update();

        var length = Model.LengthMicroseconds / 1000;

        // Dims the whole grid to gray while the track is not running.
        Child.Colour = Model.Track.IsRunning ? Colour4.White : Colour4.Gray;
        // -1 stands for endless looping and shows "∞"; other counts are zero-padded to three
        // digits, e.g. 5 becomes "005".
        loopsCount.Text = Model.LoopsLeft != -1 ? $"{Model.LoopsLeft:000}" : "∞";
        this.length.Text = $"{length / 1000d:000.000}";

        if(Model.IsStrict){
            currentTime.Text = $"{Model.Track.CurrentTime / 1000d:000.000}";
            strictTime.Text = $"{Model.GetStrictCurrentTime() / 1000d:000.000}";

            // When both states agree the text stays white; otherwise the same text gets a warning
            // icon and turns yellow.
            if(Model.StrictPlaying == Model.Track.IsRunning){
                state.Text = $"{playing(Model.Track.IsRunning)} / {playing(Model.StrictPlaying)}";
                state.Colour = Colour4.White;
            } else{
                state.Text = $"{playing(Model.Track.IsRunning)} / {playing(Model.StrictPlaying)} {FontAwesome.Solid.ExclamationTriangle.Icon}";
                state.Colour = Colour4.Yellow;
            }

            // The gap is only shown while strict playback runs; it is strict minus track time in
            // milliseconds.
            if(Model.StrictPlaying){
                var diff = (int)(Model.GetStrictCurrentTime() - Model.Track.CurrentTime);
                // Negative values already get "-" from formatting, so only non-negative ones need
                // a prefix, e.g. 50 gives "+050", -30 gives "-030" and 0 gives "+000".
                var sign = diff < 0 ? "" : "+";
                strictDesync.Text = $"{sign}{diff:000}";
            } else{
                strictDesync.Text = "-";
            }
        } else{
            // Outside strict mode the current time comes from the model's own microsecond counter
            // rather than the track.
            var time = Model.TimeMicroseconds / 1000;
            currentTime.Text = $"{time / 1000d:000.000}";
            strictTime.Text = "-";
            strictDesync.Text = "-";
            state.Text = $"{playing(Model.Track.IsRunning)} / -";
        }
    }

    private void onDesync(double diff){
        // Schedule queues the flash to run in this drawable's own update rather than inside the
        // event raise.
        Schedule(() => {
            this.strictDesync.FlashColour(Colour4.OrangeRed, 500, Easing.OutQuint);
            this.currentTime.FlashColour(Colour4.OrangeRed, 500, Easing.OutQuint);
        });
    }

    protected override void Dispose(bool isDisposing){
        // Removes the handler so the model no longer calls into this entry after it is disposed.
        Model.OnStrictDesync -= onDesync;
        base.Dispose(isDisposing);
    }
}
