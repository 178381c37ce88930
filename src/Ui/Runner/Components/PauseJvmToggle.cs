/*
 * A 30-unit slot holding a pause and a resume button for the JVM, where only the one that matches
 * the JVM's running state is visible.
 */
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class PauseJvmToggle : CompositeDrawable
{
    private readonly BindableBool running = new(false);

    [Resolved]
    private JvmWrapper jvm { get; set; } = null!;

    public PauseJvmToggle()
    {
        Size = new Vector2(30);
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        // Child order matters: index 0 pauses and index 1 resumes, and LoadComplete picks buttons
        // by these indices.
        running.BindTo(jvm.JvmRunning);
        InternalChildren = new RunnerBarButton[]
        {
            new(RunnerAction.PauseJvm)
            {
                Icon = FontAwesome.Solid.PauseCircle,
                Action = () => jvm.StopUnmanaged()
            },
            new(RunnerAction.ResumeJvm)
            {
                Icon = FontAwesome.Solid.PlayCircle,
                Action = () => jvm.RunUnmanaged()
            }
        };
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();
        // Running true hides resume (1) and shows pause (0), and false does the reverse; passing
        // true applies the current state at once.
        running.BindValueChanged(e =>
        {
            InternalChildren[e.NewValue ? 1 : 0].Alpha = 0;
            InternalChildren[!e.NewValue ? 1 : 0].Alpha = 1;
        }, true);
    }
}
