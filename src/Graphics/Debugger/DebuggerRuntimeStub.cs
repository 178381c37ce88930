/*
 * Shows the placeholder seen in place of the stepping view while the JVM runs. It contains only a
 * centred "JVM is running" label and a Pause button. The button is tied to the PauseJvm input
 * action and calls StopUnmanaged on the wrapper. Once that changes the wrapper's running flag,
 * DebuggerPanel swaps this stub back out. Nothing here reacts to state itself.
 */
namespace MahoLator.Game.Graphics.Debugger;

using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;

public partial class DebuggerRuntimeStub : CompositeDrawable
{
    public DebuggerRuntimeStub()
    {
        RelativeSizeAxes = Axes.Both;
        
        // A single section fills the stub; its content is one auto-sized vertical flow centred
        // inside it.
        InternalChildren = [
            new BelleCompactSection
            {
                Text = "Debugger",
                Children = new[]
                {
                    new FillFlowContainer
                    {
                        Anchor = Anchor.Centre,
                        Origin = Anchor.Centre,
                        AutoSizeAxes = Axes.Both,
                        Direction = FillDirection.Vertical,
                        Spacing = new(15),
                        Children = new Drawable[]
                        {
                            new Container
                            {
                                // The label's wrapper spans the flow's width so the text centres
                                // over the 400-wide button.
                                RelativeSizeAxes = Axes.X,
                                AutoSizeAxes = Axes.Y,
                                Child = new SpriteText
                                {
                                    Font = FontUsage.Default.With(size: 20),
                                    Text = "JVM is running",
                                    Anchor = Anchor.Centre,
                                    Origin = Anchor.Centre,
                                }
                            },
                            new BindingBelleButton<RunnerAction>(RunnerAction.PauseJvm)
                            {
                                Width = 400,
                                Height = 40,
                                Text = "Pause",
                                Action = () =>
                                {
                                    // The action reads the resolved jvm only on click, after
                                    // dependency injection has filled it.
                                    jvm.StopUnmanaged();
                                }
                            }
                        }
                    }
                }
            }
        ];
    }

    [ResolvedAttribute]
    private JvmWrapper jvm { get; set; } = null!;
}
