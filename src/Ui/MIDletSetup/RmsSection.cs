/*
 * Wraps a single RMS management section whose button pushes the RMS viewer screen for the MIDlet
 * resolved from the dependency cache.
 */
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Models;
using MahoLator.Game.Ui.Rms;
using osu.Framework.Allocation;
using osu.Framework.Extensions.ObjectExtensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Screens;

namespace MahoLator.Game.Ui.MIDletSetup
{
    public partial class RmsSection : Container<BelleSection> {
        public RmsSection() {
            RelativeSizeAxes = Axes.X;
            AutoSizeAxes = Axes.Y;
        }

        [Resolved]
        private DatabasedMIDletInfo midlet { get; set; } = null!;

        [BackgroundDependencyLoader]
        private void load() {
            Child = new BelleSection {
                Text = "RMS management",
                Children = new Drawable[] {
                    new BelleButtonTabbableWrapper("Explore shared storage", viewStruct) {
                        RelativeSizeAxes = Axes.X,
                        Height = 40,
                    },
                },
            };
        }

        private void viewStruct() {
            // This drawable is not a screen, so it walks up to the nearest enclosing IScreen and
            // pushes from there. Inside MIDletSetupScreen this suspends the settings screen, which
            // saves the MIDlet list before the viewer opens.
            this.FindClosestParent<osu.Framework.Screens.IScreen>().Push(new RmsViewScreen(midlet));
        }
    }
}
