/*
 * A yellow bug icon that is visible only while a CLR debugger is attached. Once loaded, it reads
 * Debugger.IsAttached at once and then every two seconds on its scheduler. The private attached
 * setter turns the result into full or zero alpha and scale.
 */
using System.Diagnostics;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Components;

public class DebuggerStateIcon : StateIcon
{
    public DebuggerStateIcon()
        : base(FontAwesome.Solid.Bug, "CLR debugger attached")
    {
        Colour = Colour4.Yellow;
        AlwaysPresent = true;
    }

    private bool attached
    {
        set
        {
            if (value)
            {
                Alpha = 1;
                Scale = new Vector2(1f);
            }
            else
            {
                Alpha = 0;
                Scale = new Vector2(0f);
            }
        }
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        attached = Debugger.IsAttached;
        Scheduler.AddDelayed(() => attached = Debugger.IsAttached, 2000, true);
    }
}
