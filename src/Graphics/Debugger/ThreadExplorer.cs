/*
 * Debugger view of one thread's current frame. The left 60% lists a method row and its
 * instructions, with the one at the frame's pointer highlighted; the right 40% lists the locals.
 * Refresh rebuilds both from the thread's active frame, once at load and again whenever a caller
 * asks.
 */
using MahoTrans.Runtime;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace MahoLator.Game.Graphics.Debugger;

/// <summary>
/// Shows a thread's active frame: its method, the method's instructions with the current one
/// highlighted, and the local variables.
/// </summary>
public partial class ThreadExplorer : CompositeDrawable
{
    /// <summary>
    /// Fixed for the explorer's lifetime; showing another thread takes a new explorer.
    /// </summary>
    private readonly JavaThread thread;

    [Resolved]
    private JvmWrapper jvm { get; set; } = null!;

    private readonly FillFlowContainer code;
    private readonly FillFlowContainer locals;

    public ThreadExplorer(JavaThread thread)
    {
        this.thread = thread;
        RelativeSizeAxes = Axes.Both;
        // The widths sum to 1 and the locals pane is anchored top right, so the panes sit side by
        // side.
        InternalChildren = new Drawable[]
        {
            new MLScrollContainer(Direction.Vertical)
            {
                RelativeSizeAxes = Axes.Both,
                Width = 0.6f,
                Child = code = createFlow()
            },
            new MLScrollContainer(Direction.Vertical)
            {
                RelativeSizeAxes = Axes.Both,
                Width = 0.4f,
                Anchor = Anchor.TopRight,
                Origin = Anchor.TopRight,
                Child = locals = createFlow()
            }
        };
    }

    /// <summary>
    /// Runs after dependencies are resolved, since the local rows need jvm.Jvm.
    /// </summary>
    [BackgroundDependencyLoader]
    private void load() => Refresh();

    /// <summary>
    /// Rebuilds both lists from the frame the thread runs now. A thread without a frame shows
    /// nothing.
    /// </summary>
    public void Refresh()
    {
        // Clearing first means a thread without a frame leaves both panes empty instead of stale.
        code.Clear();
        locals.Clear();

        var frame = thread.ActiveFrame;
        if (frame == null)
            return;

        code.Add(new DrawableMethod(thread.CallDepth, frame.Method));
        var body = frame.Method.JavaBody;
        // When JavaBody is null, only the method row is shown.
        if (body != null)
        {
            for (var i = 0; i < body.Code.Length; i++)
                code.Add(new DrawableInstruction(body, i) { Highlight = i == frame.Pointer });
        }

        // LocalTypes is read at the same index, so it must be at least as long as LocalVariables.
        for (var i = 0; i < frame.LocalVariables.Length; i++)
            locals.Add(new DrawableLocal(i, frame.LocalTypes[i], frame.LocalVariables[i], jvm.Jvm));
    }

    /// <summary>
    /// Each flow fills its pane's width and grows in height with its rows, so the scroll container
    /// can scroll it.
    /// </summary>
    private static FillFlowContainer createFlow() => new()
    {
        RelativeSizeAxes = Axes.X,
        AutoSizeAxes = Axes.Y,
        Direction = FillDirection.Vertical,
    };
}
