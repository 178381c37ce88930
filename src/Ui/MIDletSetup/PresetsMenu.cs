/*
 * Lays out a horizontal menu with two columns of screen-resolution presets, labelled Legacy and
 * Modern. Each preset button writes its width and height into the screen size bindables of the
 * resolved MIDlet record, then closes the enclosing Belle popover.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Bases;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Extensions.ObjectExtensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using System.Linq;

namespace MahoLator.Game.Ui.MIDletSetup
{
    public partial class PresetsMenu : NavigableForm {
        public PresetsMenu() {
            RelativeSizeAxes = Axes.None;
            AutoSizeAxes = Axes.Both;
            Direction = FillDirection.Horizontal;

            // Each tuple is (width, height). For example, (240, 320) produces a button labelled
            // 240x320 that sets width 240 and height 320.
            createPanel("Legacy",
                (128, 96),
                (128, 128),
                (128, 160),
                (176, 208),
                (176, 220),
                (240, 320),
                (240, 400),
                (360, 640),
                (480, 800));
            createPanel("Modern",
                (1024, 768),
                (1280, 1024),
                (1280, 720),
                (1366, 768),
                (1600, 900),
                (1920, 1080));
        }

        /// <summary>
        /// Each panel is a compact section fixed at 200 wide, whose vertical list grows with the
        /// number of sizes passed in.
        /// </summary>
        private void createPanel(string name, params (int, int)[] sizes) {
            Add(new BelleCompactSection {
                Text = name,
                RelativeSizeAxes = Axes.None,
                Width = 200,
                AutoSizeAxes = Axes.Y,
                Child = new FillFlowContainer {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Direction = FillDirection.Vertical,
                    ChildrenEnumerable = sizes.Select((x) => new PresetButton(x.Item1, x.Item2)),
                },
            });
        }
    }

    public partial class PresetButton : BelleClickableBase {
        /// <summary>
        /// Resolved from the dependency cache, so it is the record cached by an ancestor such as
        /// MIDletSetupScreen.
        /// </summary>
        [Resolved] private DatabasedMIDletInfo midlet { get; set; } = null!;

        private readonly int width;
        private readonly int height;

        public PresetButton(int width, int height) {
            this.width = width;
            this.height = height;
            Height = 30;
            RelativeSizeAxes = Axes.X;
            AddInternal(new SpriteText { X = 10, Y = 5, Text = $"{width}x{height}" });
        }

        /// <summary>
        /// Setting the bindables updates every control bound to them. The popover is hidden
        /// afterwards, so one click both applies the size and dismisses the menu.
        /// </summary>
        protected override void SelectAction() {
            midlet.ScreenWidth.Value = width;
            midlet.ScreenHeight.Value = height;
            this.HideBellePopover();
        }
    }
}
