/*
 * Builds a centred column, half as wide as its parent, with a large title and two wrapped
 * paragraphs of usage hints, spaced 20 units apart and growing in height to fit the text.
 */
using MahoLator.Game.Graphics.Belle;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Ui.Menu;

public partial class NoMIDletsDrawable : FillFlowContainer
{
    public NoMIDletsDrawable()
    {
        RelativeSizeAxes = Axes.X;
        // With X relative, 0.5 means half the parent's width, so the wrapped text narrows with the
        // window.
        Width = 0.5f;
        AutoSizeAxes = Axes.Y;
        Anchor = Anchor.Centre;
        Origin = Anchor.Centre;
        Spacing = new Vector2(20);

        Add(new SpriteText
        {
            Anchor = Anchor.TopCentre,
            Origin = Anchor.TopCentre,
            Font = BelleFonts.BoldNokiaSans.With(size: 45),
            Text = "No MIDlets are loaded",
            Colour = BelleColors.HeaderAccent,
        });

        // Each paragraph takes the column's full width and wraps inside it, while TextAnchor
        // centres every wrapped line rather than only the block.
        Add(new TextFlowContainer(x => x.Font = BelleFonts.LightNokiaSans.With(size: 25))
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Anchor = Anchor.TopCentre,
            Origin = Anchor.TopCentre,
            TextAnchor = Anchor.TopCentre,
            Text = $"Drag&drop JAR file here to import it as a MIDlet. Drop-to-import also works with other files, but not on all screens.",
        });

        Add(new TextFlowContainer(x => x.Font = BelleFonts.LightNokiaSans.With(size: 25))
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Anchor = Anchor.TopCentre,
            Origin = Anchor.TopCentre,
            TextAnchor = Anchor.TopCentre,
            Text = $"You can navigate through the app using keyboard or gamepad. Learn various hotkeys in their settings.",
        });
    }
}
