/*
 * Builds an on-screen keypad from the keyboard layout's physical layout and turns mouse presses on
 * its keys into key press and release calls on the event router. Each block in PhysicalLayout is a
 * 2D array of nullable key indices, drawn as a grid of 50-unit cells where null becomes an empty
 * cell. Each key remembers whether it sent a press so releases stay paired with presses. A release
 * that happens while the MIDlet is inactive is held back and sent once MIDletActive turns true
 * again, and a key disposed while still pressed sends its release.
 */
using System.Linq;
using JetBrains.Annotations;
using MahoLator.Game.EventsV2;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Ui.Runner.Components;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;

namespace MahoLator.Game.Ui.Runner.Panels;

public partial class NumericKeypad : RunnerPanel
{
    [Resolved]
    private EventRouterV2 router { get; set; } = null!;

    [Resolved]
    private Input.MIDletKeyboardLayout layout { get; set; } = null!;

    [BackgroundDependencyLoader]
    private void load()
    {
        RelativeSizeAxes = Axes.Both;

        // Without a physical layout only the placeholder is shown; createKeyboardGrid reads
        // PhysicalLayout without a null check, so it must not be reached in this case.
        if (layout.PhysicalLayout == null)
        {
            AddInternal(new EmptyState("No physical layout", "Create one in keyboard layout editor."));
            return;
        }

        var grid = createKeyboardGrid();

        // The grid has a fixed size in units; the Minimum strategy scales it to fit the panel in
        // whichever direction is tighter.
        AddInternal(new BelleCompactSection
        {
            Text = "Keypad",
            Child = new DrawSizePreservingFillContainer
            {
                RelativeSizeAxes = Axes.Both,
                Strategy = DrawSizePreservationStrategy.Minimum,
                TargetDrawSize = grid.Size,
                Child = grid
            }
        });
    }

    private Drawable createKeyboardGrid()
    {
        // Width is the largest column count among all blocks times 50; for example, blocks with 3
        // and 4 columns give 200.
        var flow = new FillFlowContainer
        {
            Width = layout.PhysicalLayout.Max(x => x.GetLength(1)) * 50,
            Direction = FillDirection.Vertical,
            Anchor = Anchor.Centre,
            Origin = Anchor.Centre
        };

        int totalHeight = 0;

        foreach (var row in layout.PhysicalLayout)
        {
            // GetLength(0) is the number of rows (y) and GetLength(1) the number of columns (x),
            // matching the row[y, x] indexing below.
            var buttons = new Drawable[row.GetLength(0)][];

            for (int y = 0; y < row.GetLength(0); y++)
            {
                buttons[y] = new Drawable[row.GetLength(1)];

                for (int x = 0; x < row.GetLength(1); x++)
                {
                    var k = row[y, x];

                    if (k != null)
                        buttons[y][x] = new MIDletKey(layout.Keys[k.Value].ShortName ?? layout.Keys[k.Value].FullName, k.Value);
                    else
                        buttons[y][x] = Empty();
                }
            }

            // Heights are summed by hand because the vertical flow is not auto-sized; for example,
            // blocks with 4 rows and 1 row give a height of 250.
            int rowHeight = row.GetLength(0) * 50;

            flow.Add(new GridContainer
            {
                RelativeSizeAxes = Axes.X,
                Height = rowHeight,
                Content = buttons
            });
            totalHeight += rowHeight;
        }

        flow.Height = totalHeight;
        return flow;
    }

    public override float HorizontalWeight => 0.75f;
    /// <summary>
    /// The panel can be closed only while a MIDlet is active.
    /// </summary>
    public override bool CanClose => router.MIDletActive.Value;

    private partial class MIDletKey : CompositeDrawable
    {
        /// <summary>
        /// The key code passed to router.KeyPress and router.KeyRelease.
        /// </summary>
        private readonly int action;

        /// <summary>
        /// True from the moment a press is sent until its matching release is sent.
        /// </summary>
        private bool pressed;
        /// <summary>
        /// Set when the mouse was released while the MIDlet was inactive, so the release still owed
        /// is sent on resume.
        /// </summary>
        private bool pendingReleaseAfterPause;

        [Resolved]
        private EventRouterV2 router { get; set; } = null!;
        private readonly IBindable<bool> midletActive = new BindableBool();

        [BackgroundDependencyLoader]
        private void load()
        {
            // Bound in load because router is only resolved by then.
            midletActive.BindTo(router.MIDletActive);
        }

        public MIDletKey(IconUsage i, int action)
            : this(i.Icon, action)
        {
        }

        public MIDletKey(char c, int action)
            : this(c.ToString(), action)
        {
        }

        public MIDletKey(string text, int action)
        {
            this.action = action;

            RelativeSizeAxes = Axes.Both;

            AddInternal(new BelleMultiFocusBody());
            AddInternal(new SpriteText
            {
                Anchor = Anchor.Centre, Origin = Anchor.Centre,
                Text = text,
                Font = BelleFonts.BoldNokiaSans
            });
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();
            // Each switch to active schedules a flush of any held-back release onto the update
            // thread.
            midletActive.BindValueChanged(e =>
            {
                if (e.NewValue)
                    Schedule(sendReleasesOnResume);
            });
        }

        protected override bool OnMouseDown(MouseDownEvent e)
        {
            // A new press is refused while inactive, while a held-back release is still owed, or
            // while this key is already down, so presses never stack without releases.
            if (!midletActive.Value || pendingReleaseAfterPause || pressed)
                return false;

            pressed = true;
            router.KeyPress(action);

            return true;
        }

        protected override void OnMouseUp(MouseUpEvent e)
        {
            // A press ignored while paused has no release to send.
            if (!pressed)
                return;

            // Leaves pressed true so the release is still owed, and either the resume path or
            // Dispose sends it.
            if (!midletActive.Value)
            {
                pendingReleaseAfterPause = true;
                return;
            }

            pressed = false;
            router.KeyRelease(action);
        }

        /// <summary>
        /// Only does anything when a release was held back during the pause.
        /// </summary>
        private void sendReleasesOnResume()
        {
            if (!pendingReleaseAfterPause)
                return;

            pressed = false;

            // Always send a release when reactivated, regardless of the current state
            // This ensures the game doesn't get stuck in an incorrect state
            router.KeyRelease(action);

            // Reset flag after sending
            pendingReleaseAfterPause = false;
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);

            // A key disposed while down, including one waiting for resume, sends its release so
            // the MIDlet is not left with that key held.
            if (pressed)
                router.KeyRelease(action);
        }
    }
}
