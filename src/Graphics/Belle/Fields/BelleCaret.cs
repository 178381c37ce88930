/*
 * Draws the text box caret as one masked box that is either a thin black bar at the insertion
 * point or a tinted highlight over the selection. DisplayAt picks the form from whether a
 * selection width is given, and it animates position, width and colour together. The caret starts
 * transparent, so nothing shows before the first DisplayAt.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Graphics.Shapes;
using osuTK;
using osuTK.Graphics;
using MahoLator.Game.Graphics.Belle.Forms;

// ReSharper disable UseObjectOrCollectionInitializer

namespace MahoLator.Game.Graphics.Belle.Fields;

internal partial class BelleCaret : Caret
{
    private const float caret_move_time = 60;
    public const float CARET_WIDTH = 2;

    public BelleCaret()
    {
        Size = new Vector2(1, 25);
        Colour = Color4.Transparent;
        Anchor = Origin = Anchor.CentreLeft;
        Masking = true;
        CornerRadius = 1;

        InternalChild = new Box
        {
            RelativeSizeAxes = Axes.Both,
        };
    }

    public override void Hide()
    {
        this.FadeOut(200);
    }

    private static Colour4 selectionColour
    {
        get
        {
            return BelleColors.SelectionLight.Opacity(0.8f);
        }
    }

    public override void DisplayAt(Vector2 position, float? selectionWidth)
    {
        if (selectionWidth != null)
        {
            // Selection
            this.MoveTo(new Vector2(position.X, position.Y), caret_move_time, Easing.Out);
            // The extra pixel widens the highlight slightly, so a 40 px selection gives a 41 px
            // box.
            this.ResizeWidthTo(selectionWidth.Value + 1, caret_move_time, Easing.Out);
            this.FadeColour(selectionColour, 200, Easing.Out);
        }
        else
        {
            // Regular caret
            this.MoveTo(new Vector2(position.X - 1, position.Y), caret_move_time, Easing.Out);
            this.ResizeWidthTo(CARET_WIDTH, caret_move_time, Easing.Out);
            this.FadeColour(Colour4.Black.Opacity(0.8f), 200, Easing.Out);
        }
    }
}
