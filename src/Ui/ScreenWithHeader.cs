/*
 * A base screen that puts a fixed header above padded content and a version label in the
 * bottom-left corner. All of this sits inside a key-binding container, a context-menu container
 * and a popover container. Subclasses supply Title: the header text and window title are set from
 * it on entering, and on resuming the window title is set again and key bindings are reloaded from
 * file. The header's exit button calls OnExitButton, which exits the screen unless overridden.
 */
namespace MahoLator.Game.Ui;

using JetBrains.Annotations;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Menu;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Platform;
using osu.Framework.Screens;

[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
public abstract class ScreenWithHeader : ScreenWithHeader<Container>;

public abstract class ScreenWithHeader<T> : Screen, IScreenWithHeader
    where T : Container<Drawable>, new()
{
    protected ScreenHeader Header = null!;
    /// <summary>
    /// Created by a field initializer so subclass constructors can fill it before load. Load places
    /// it beneath Header, and the top padding of 90 pushes it down from the top edge.
    /// </summary>
    protected Container Content = new Container { RelativeSizeAxes = Axes.Both, Padding = new MarginPadding { Top = 90, Bottom = 20, Horizontal = 10 } };
    protected abstract string Title { get; }

    [Resolved]
    protected GameHost Host { get; private set; }

    /// <summary>
    /// Field initializers run before this body, so GlobalKeyBindings already exists here.
    /// </summary>
    protected ScreenWithHeader() => GlobalKeyBindings.RelativeSizeAxes = Axes.Both;

    [BackgroundDependencyLoader]
    private void load()
    {
        // Header only exists from here on, so OnEntering relies on load having run first.
        Header = new ScreenHeader(OnExitButton);

        AddInternal(GlobalKeyBindings);

        // The outer container type comes from T, so subclasses can choose what wraps the whole
        // content tree.
        GlobalKeyBindings.Child = new T
        {
            RelativeSizeAxes = Axes.Both,
            Child = new BelleContextMenuContainer
            {
                Child = new MLPopoverContainer
                {
                    RelativeSizeAxes = Axes.Both,
                    Children = new Drawable[]
                    {
                        Content,
                        Header,
                    }
                }
            }
        };

        AddInternal(new SpriteText
        {
            Text = $"β-{MahoLatorGameBase.Version}",
            Anchor = Anchor.BottomLeft,
            Origin = Anchor.BottomLeft,
            Font = BelleFonts.BoldNokiaSans,
            Colour = Colour4.Cyan
        });
    }

    protected virtual void OnExitButton()
        => this.Exit();

    /// <summary>
    /// Non-prioritised, and parent of everything except the version label.
    /// </summary>
    protected readonly GlobalKeyBindings GlobalKeyBindings = new(prioritised: false);

    public override void OnEntering(ScreenTransitionEvent e)
    {
        Header.Text = Title;
        setWindowTitle();
    }

    public override void OnResuming(ScreenTransitionEvent e)
    {
        // Reloads bindings every time the screen returns to the top of the stack; entering does
        // not reload them.
        GlobalKeyBindings.LoadFromFile();
        setWindowTitle();
    }

    private void setWindowTitle()
    {
        // Skipped when the host has no window.
        if (Host.Window is not null)
            Host.Window.Title = "MahoLator | " + Title;
    }

    /// <summary>
    /// Screens accept no imports by default.
    /// </summary>
    public virtual ImportHandler[] GetImportHandlers()
        => [];
}
