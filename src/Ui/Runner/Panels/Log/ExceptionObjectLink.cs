/*
 * A clickable log label for a Java Throwable that shows the index of its This reference. A click
 * opens an object watcher window for it on the RunnerScreen, which is resolved by dependency
 * injection.
 */
using java.lang;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Ui.Runner.Windows;

namespace MahoLator.Game.Ui.Runner.Panels.Log;

public class ExceptionObjectLink : CompositeDrawable
{
    [Resolved]
    private RunnerScreen runnerScreen { get; set; } = null!;

    private readonly Throwable obj;

    public ExceptionObjectLink(Throwable obj)
    {
        this.obj = obj;
        AutoSizeAxes = Axes.Both;
        AddInternal(new BelleMultiFocusBody());
        AddInternal(new SpriteText { Text = $"Object: {obj.This.Index} (ref32)" });
    }

    protected override bool OnClick(ClickEvent e)
    {
        runnerScreen.OpenWindow(ObjectWatcher.CreateFor(obj));
        // Returning true marks the click as handled, so it does not pass on to drawables beneath.
        return true;
    }
}
