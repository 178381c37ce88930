/*
 * Draws a translucent 8px bar on a timeline lane from a start step to an end step. With no end
 * step it draws a fixed 100px bar that fades from white to transparent, marking a span that is
 * still open. X and width are recomputed from the resolved DrawableTimeline every frame, so the
 * bar follows zoom changes; that timeline must be present.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics.Shapes;

namespace MahoLator.Game.Graphics.Timeline;

public partial class DrawableActiveState : Box
{
    private readonly ulong startStep;
    private readonly ulong? endStep;

    [Resolved] private DrawableTimeline timeline { get; set; }

    public DrawableActiveState(ulong startStep, ulong? endStep = null)
    {
        this.startStep = startStep;
        this.endStep = endStep;

        Alpha = 0.6f;
        Origin = osu.Framework.Graphics.Anchor.CentreLeft;
        Anchor = osu.Framework.Graphics.Anchor.CentreLeft;
        Height = 8f;
        // Depth 1 places the bar behind siblings with lower depth, such as event diamonds.
        Depth = 1;

        if (endStep != null)
            Colour = osu.Framework.Graphics.Colour4.White;
        else
            Colour = osu.Framework.Graphics.Colour.ColourInfo.GradientHorizontal(
                osu.Framework.Graphics.Colour4.White,
                osu.Framework.Graphics.Colour4.White.MultiplyAlpha(0)
            );
    }

    protected override void Update()
    {
        var x = timeline.StepToX(startStep);
        X = x;

        if (endStep != null)
        {
            var end = timeline.StepToX(this.endStep.Value);
            // Worked case at zoom 0.05: start 100 maps to X 35 and end 300 to X 45, giving a width
            // of 10.
            Width = end - x;
        }
        else
        {
            Width = 100;
        }
    }
}
