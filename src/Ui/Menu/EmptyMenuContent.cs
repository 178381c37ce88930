/*
 * Fills the menu area with a no-MIDlets drawable, two alternative sets of tips, a beta notice near
 * the bottom and, when a game instance is available, a UI scale gauge. Both tip sets are built in
 * the constructor and stay in the tree. Each frame, Update shows exactly one of them through its
 * alpha, depending on the drawable's width.
 */
using osu.Framework;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Extensions.Color4Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Localisation;
using osu.Framework.Threading;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Fields;
using MahoLator.Game.Graphics.Belle.Forms;

namespace MahoLator.Game.Ui.Menu;

public partial class EmptyMenuContent : CompositeDrawable
{
    /// <summary>
    /// These are the narrow and wide tip layouts; only their alpha changes, so switching between
    /// them never rebuilds children.
    /// </summary>
    private readonly Container compact;
    private readonly Container full;

    public EmptyMenuContent()
    {
        RelativeSizeAxes = Axes.Both;
        // Children draw in list order, so the beta notice added after the tips draws over them
        // wherever the two overlap.
        InternalChildren = new CompositeDrawable[]
        {
            new NoMIDletsDrawable(),
            full = new Container
            {
                RelativeSizeAxes = Axes.Both,
                Children = new CompositeDrawable[]
                {
                    new LeftTips(),
                    new RightTips(),
                },
            },
            compact = new Container
            {
                RelativeSizeAxes = Axes.Both,
                Children = new CompositeDrawable[]
                {
                    new LeftTipsCompact(),
                    new RightTipsCompact(),
                },
            },
            new TextFlowContainer(x => x.Font = BelleFonts.BoldNokiaSans.With(size: 25))
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Anchor = Anchor.BottomCentre,
                Origin = Anchor.BottomCentre,
                TextAnchor = Anchor.TopCentre,
                Y = -60,
                Width = 0.6f,
                Colour = Colour4.Cyan,
                Text = "This project is in beta state. Performance, compatibility and \"strict\" mode stability is work in progress. Your snapshots/timelines/records may stop working after next update. Source code is not open yet, but available on request.",
            },
        };
    }

    [BackgroundDependencyLoader]
    private void load(MahoLatorGame? game)
    {
        // The gauge edits game.UiScale directly, so without a game instance there is nothing to
        // bind and the control is left out.
        if (game is null) return;
        AddInternal(new BelleLabelWrapper
        {
            Label = "UI scale",
            Anchor = Anchor.BottomCentre,
            Origin = Anchor.BottomCentre,
            Child = new BelleFloatGauge(2) { Current = game.UiScale },
        });
    }

    protected override void Update()
    {
        // The cut-off is 770 units: at a width of 769 the compact tips show, and at 770 or more
        // the full tips show. Because the check runs every frame, resizing switches the layout at
        // once.
        if (DrawWidth < 770)
        {
            compact.Alpha = 1;
            full.Alpha = 0;
        }
        else
        {
            compact.Alpha = 0;
            full.Alpha = 1;
        }
    }
}
