/*
 * Shows the main menu: a scrollable list of imported MIDlets and a placeholder that appears while
 * that list is empty. The local list mirrors the manager's list, so imports and removals update
 * the view and the placeholder without extra calls. Header buttons open the about, settings and
 * input settings screens, or an external page. Pressing paste reads the clipboard and, for a JAR
 * or ZIP address or path, starts a download screen or a local import. Import handlers come from
 * the game and are only offered when a game instance is present.
 */
using System;
using System.IO;
using System.Linq;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Input;
using MahoLator.Game.IO;
using MahoLator.Game.Models;
using MahoLator.Game.Ui.About;
using MahoLator.Game.Ui.Settings;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using osu.Framework.Platform;
using osu.Framework.Screens;

namespace MahoLator.Game.Ui.Menu;

[Cached]
public partial class MenuScreen : ScreenWithHeader<MenuKeyBindings>, IKeyBindingHandler<PlatformAction>
{
    [Resolved]
    private MIDletManager midlets { get; set; } = null!;

    [Resolved(canBeNull: true)]
    private MahoLatorGame? game { get; set; }

    [Resolved]
    private Clipboard clipboard { get; set; } = null!;

    [Resolved]
    private IToastsContainer toasts { get; set; } = null!;

    private readonly EmptyMenuContent noMidlets = new EmptyMenuContent();

    private readonly BindableList<DatabasedMIDletInfo> midletList = new BindableList<DatabasedMIDletInfo>();

    [BackgroundDependencyLoader]
    private void load()
    {
        // Binding copies the manager's contents and follows later changes, which drives both the
        // list below and the empty-state callback in LoadComplete.
        midletList.BindTo(midlets.MIDletsList);

        // The list only auto-sizes vertically, so the scroll container is what makes a long list
        // scroll instead of overflowing the screen.
        Content.Child = new MLScrollContainer(Direction.Vertical)
        {
            RelativeSizeAxes = Axes.Both,
            Child = new MIDletsList
            {
                Items = { BindTarget = midletList },
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y
            }
        };

        // The placeholder is added after the scroll container, so it layers above the list area
        // when shown.
        Content.Add(noMidlets);
    }

    protected override void LoadComplete()
    {
        Header.Children =
        [
            new BelleAppBarButtonWithBind<MenuAction>(MenuAction.GitHub)
            {
                Icon = FontAwesome.Brands.Github,
                Text = "GitHub (available on request for now)",
                Action = () => Host.OpenUrlExternally("https://github.com/example-project"),
            },
            new BelleAppBarButtonWithBind<MenuAction>(MenuAction.About)
            {
                Icon = FontAwesome.Solid.InfoCircle,
                Text = "About MahoLator",
                Action = () => this.Push(new AboutScreen()),
            },
            new BelleAppBarButtonWithBind<MenuAction>(MenuAction.Settings)
            {
                Icon = FontAwesome.Solid.Cog,
                Text = "Global settings",
                Action = () => this.Push(new SettingsScreen()),
            },
            new BelleAppBarButtonWithBind<MenuAction>(MenuAction.InputSettings)
            {
                Icon = FontAwesome.Solid.Keyboard,
                Text = "Input settings",
                Action = () => this.Push(new InputSettingsScreen()),
            },
        ];

        // show "no mids" screen when list gets empty
        midletList.BindCollectionChanged(
            (_, _) =>
            {
                // The callback runs once at bind time because of the final true argument, so the
                // placeholder starts correct: 0 items shows it, and importing the first MIDlet
                // then hides it.
                if (midletList.Count == 0)
                    noMidlets.Show();
                else
                    noMidlets.Hide();
            },
            true
        );

        base.LoadComplete();
    }

    public override ImportHandler[] GetImportHandlers()
    {
        // The game is resolved as optional, so without it the screen accepts no dropped files.
        if (game == null)
            return Array.Empty<ImportHandler>();
        return [game.MIDletImporter, game.WallpaperImporter];
    }

    protected override string Title => "CLDC/MIDP emulator based on MahoTrans";

    protected override void OnExitButton() => Host.Exit();

    public bool OnPressed(KeyBindingPressEvent<PlatformAction> e)
    {
        // Returning false for other platform actions leaves them to other handlers.
        if (e.Action != PlatformAction.Paste)
            return false;
        var text = clipboard.GetText();
        // A null result gets a toast but still returns false, so the paste stays unhandled.
        if (text == null)
        {
            toasts.Push(ToastType.Info, "Clipboard has no text or MahoLator has no access to it.");
            return false;
        }

        // The extension check ignores case, so "game.JAR" matches. Text with such an extension
        // that is neither a URL nor an existing path falls through to false with no toast.
        if (text.EndsWith(".jar", StringComparison.OrdinalIgnoreCase) || text.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
        {
            if (text.StartsWith("http://") || text.StartsWith("https://"))
            {
                this.Push(new JarDownloadScreen(text));
                return true;
            }

            // A separator is required, so a bare name like "app.jar" is not imported even if such
            // a file exists in the working directory.
            if ((text.Contains('/') || text.Contains('\\')) && Path.Exists(text))
            {
                // The paste counts as handled even when no game is present and nothing is
                // imported.
                game?.ImportJar(text);
                return true;
            }
        }
        else
            toasts.Push(ToastType.Info, "Attempt to paste not a JAR file.");

        return false;
    }

    public void OnReleased(KeyBindingReleaseEvent<PlatformAction> e)
    {
    }

    private partial class MIDletsList : NavigableList<DatabasedMIDletInfo, DrawableMIDlet>
    {
        /// <summary>
        /// Each MIDlet record becomes one DrawableMIDlet row in the navigable list.
        /// </summary>
        protected override DrawableMIDlet CreateDrawable(DatabasedMIDletInfo item) => new DrawableMIDlet(item);
    }
}
