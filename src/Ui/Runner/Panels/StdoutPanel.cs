/*
 * Shows the program's standard output as a list of completed lines, followed by a live line for
 * text not yet completed. On load it subscribes to new-line events and replays the existing log.
 * Each later line is scheduled onto the panel's own update thread before it is added. Every frame,
 * the trailing line is refreshed from the manager's current line. On disposal the panel
 * unsubscribes.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Ui.Runner.Components;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Ui.Runner.Panels;

public partial class StdoutPanel : RunnerPanel
{
    public override float HorizontalWeight => 1f;

    [Resolved]
    private StdoutManager stdoutManager { get; set; } = null!;

    /// <summary>
    /// This holds completed lines. currentLine sits below it in the same flow, so the unfinished
    /// text always appears last.
    /// </summary>
    private readonly FillFlowContainer logContainer;
    private readonly SpriteText currentLine;
    /// <summary>
    /// This guards the replay in load against concurrent OnNewLine calls.
    /// </summary>
    private readonly object lockObj = new();

    public StdoutPanel()
    {
        InternalChild = new BelleCompactSection
        {
            Text = "Standard output",
            Children = new Drawable[]
            {
                new Container
                {
                    Padding = new MarginPadding { Bottom = 35 },
                    RelativeSizeAxes = Axes.Both,
                    Child = new MLScrollContainer(Direction.Vertical)
                    {
                        RelativeSizeAxes = Axes.Both,
                        Child = new FillFlowContainer
                        {
                            Direction = FillDirection.Vertical,
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Children = new Drawable[]
                            {
                                logContainer = new FillFlowContainer
                                {
                                    Direction = FillDirection.Vertical,
                                    RelativeSizeAxes = Axes.X,
                                    AutoSizeAxes = Axes.Y,
                                },
                                currentLine = new SpriteText
                                {
                                    RelativeSizeAxes = Axes.X,
                                    AllowMultiline = true
                                }
                            }
                        }
                    }
                }
            }
        };
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        // The subscription is made before the replay. A line raised during the replay blocks on
        // the lock until the replay ends, and is then scheduled, so it is placed after the
        // replayed lines.
        stdoutManager.OnNewLine += OnNewLine;
        lock (lockObj)
        {
            foreach (var line in stdoutManager.Log)
                addLogLine(line);
        }
    }

    protected override void Update()
    {
        base.Update();

        currentLine.Text = stdoutManager.CurrentLogLine;
    }

    private void OnNewLine(string line)
    {
        lock (lockObj)
            Schedule(addLogLine, line);
    }

    private void addLogLine(string line)
    {
        logContainer.Add(new SpriteText
        {
            RelativeSizeAxes = Axes.X,
            AllowMultiline = true,
            Text = line
        });
    }

    protected override void Dispose(bool isDisposing)
    {
        // Unsubscribing stops the manager's event from keeping a reference to this panel after
        // disposal.
        stdoutManager.OnNewLine -= OnNewLine;
        base.Dispose(isDisposing);
    }
}
