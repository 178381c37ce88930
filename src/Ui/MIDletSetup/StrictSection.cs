/*
 * Shows an explanation of strict mode and a status line for the resolved MIDlet's StrictMode flag.
 * The status is recomputed every frame rather than bound, so it follows setting changes made in
 * other sections without any subscription.
 */
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.MIDletSetup
{
    public partial class StrictSection : Container<BelleSection> {
        /// <summary>
        /// Assigned in load, which runs before the first Update that reads it.
        /// </summary>
        private BelleLabelledLine status = null!;

        [Resolved]
        private DatabasedMIDletInfo midlet { get; set; } = null!;

        public StrictSection() {
            RelativeSizeAxes = Axes.X;
            AutoSizeAxes = Axes.Y;
        }

        [BackgroundDependencyLoader]
        private void load() {
            Child = new BelleSection {
                Text = "Strict mode",
                Children = new Drawable[] {
                    new TextFlowContainer {
                        RelativeSizeAxes = Axes.X,
                        AutoSizeAxes = Axes.Y,
                        Text = "\"Strict mode\" is a special state of the emulator in which implementations lose some flexibility in order to guarantee 100% accuracy of recording and playback of timelines. It is activated automatically when the appropriate midlet settings are selected.",
                    },
                    status = new BelleLabelledLine {
                        Label = "Status",
                    },
                },
            };
        }

        /// <summary>
        /// StrictMode is read as a plain bool, so polling each frame is how the line keeps up with
        /// it. True gives a lime "Enabled"; false gives a white "Not activated".
        /// </summary>
        protected override void Update() {
            base.Update();
            status.Text = midlet.StrictMode ? "Enabled" : "Not activated";
            status.Child.Colour = midlet.StrictMode ? Colour4.Lime : Colour4.White;
        }
    }
}
