/*
 * A centred 600 by 700 window with an overlay background, whose padded content area stretches
 * every added drawable to fill it.
 */
using MahoLator.Game.Graphics.Belle.Bodies;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osuTK;
using osuTK.Graphics;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class RunnerPanelWindow : RunnerWindowBase
{
    protected override Container<Drawable> Content { get; }

    public RunnerPanelWindow()
    {
        Content = new Container
        {
            RelativeSizeAxes = Axes.Both,
            Padding = new(5)
        };
        Anchor = Anchor.Centre;
        Origin = Anchor.Centre;
        Width = 600;
        Height = 700;

        // The body is added before Content so it draws behind it.
        AddInternal(new BelleOverlayBody());
        AddInternal(Content);
    }

    public override void Add(Drawable drawable)
    {
        // Overrides the child's own position and size so it fills the 5-unit padded area.
        drawable.RelativePositionAxes = Axes.Both;
        drawable.RelativeSizeAxes = Axes.Both;
        drawable.Y = 0;
        drawable.X = 0;
        drawable.Size = new Vector2(1);
        base.Add(drawable);
    }
}
