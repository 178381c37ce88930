/*
 * Clickable row with an icon and a label that opens a new runner window of type T.
 */
using MahoLator.Game.Graphics.Belle.Bases;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class WindowOpenButton<T> : BelleClickableBase where T : RunnerStandaloneWindow, new()
{
    public WindowOpenButton(IconUsage icon, string text)
    {
        RelativeSizeAxes = Axes.X;
        Height = 40;

        AddInternal(new SpriteIcon
            { Size = new Vector2(20), Anchor = Anchor.CentreLeft, Origin = Anchor.CentreLeft, X = 10, Icon = icon });

        // The text at X = 40 starts 10 units past the icon, which spans from 10 to 30.
        AddInternal(new SpriteText
        {
            Anchor = Anchor.CentreLeft, Origin = Anchor.CentreLeft, X = 40, Text = text
        });
    }

    [Resolved]
    private RunnerScreen runnerScreen { get; set; } = null!;

    /// <summary>
    /// The new() constraint lets each click create a fresh T, which is handed to
    /// RunnerScreen.OpenWindow.
    /// </summary>
    protected override void SelectAction()
    {
        runnerScreen.OpenWindow(new T());
    }
}
