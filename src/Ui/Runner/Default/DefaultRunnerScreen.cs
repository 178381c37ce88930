/*
 * A runner screen that uses the default menu bar. After Setup it either starts the JVM straight
 * away or, when auto-run is off, opens the debugger panel instead.
 */
using MahoLator.Game.Graphics.Debugger;
using MahoLator.Game.Graphics.Lcdui;

namespace MahoLator.Game.Ui.Runner.Default;

public class DefaultRunnerScreen : RunnerScreen
{
    private readonly bool _autoRun;

    public DefaultRunnerScreen(JvmWrapper jvm, DrawableDisplay display, bool autoRun) : base(jvm, display)
    {
        _autoRun = autoRun;
    }

    protected override RunnerMenuBarBase CreateMenuBar() => new DefaultRunnerMenuBar();

    public override void Run()
    {
        try
        {
            Setup();

            if (_autoRun)
            {
                Jvm.RunUnmanaged();
            }
            else
            {
                PanelsManager.TogglePanel(typeof(DebuggerPanel));
            }
        }
        catch (Exception e)
        {
            // Any exception from setup or start goes to OnJvmException instead of escaping Run.
            OnJvmException(e);
        }
    }
}
