/*
 * Renders one stored MIDlet as a list row with its icon, name, vendor and version, and acts on it
 * when selected or through a context menu. Selecting the row starts the MIDlet through a loader
 * screen, but only if its JAR still exists on disk; otherwise an error toast is shown. The context
 * menu opens the setup and run screens or reveals the JAR externally. Two options ask in a yes/no
 * dialog first: one removes the entry from the shared MIDlet list and saves the list, and the
 * other also deletes the MIDlet's data directory before doing the same.
 */
using System;
using System.IO;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Audio;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Platform;
using osu.Framework.Screens;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Lists;
using MahoLator.Game.IO;
using MahoLator.Game.Models;
using MahoLator.Game.Ui.Loader;
using MahoLator.Game.Ui.MIDletSetup;
using MahoLator.Game.Ui.RunAs;

namespace MahoLator.Game.Ui.Menu;

public partial class DrawableMIDlet : BelleListItem<DatabasedMIDletInfo>, IHasMLMenu
{
    public const string NO_FILE_MESSAGE = "MIDlet JAR package could not be found. It was probably deleted or moved. Find it and drop here to import again.";

    /// <summary>
    /// Created up front so that load can place it in the text column and then set its Current from
    /// the model's displayable name.
    /// </summary>
    private readonly SpriteText nameText = new SpriteText { Font = BelleFonts.BoldNokiaSans };
    [Resolved]
    private MIDletManager midlets { get; set; } = null!;
    [Resolved]
    private GameHost host { get; set; } = null!;
    [Resolved]
    private MenuScreen menu { get; set; } = null!;
    [Resolved]
    private IToastsContainer toasts { get; set; } = null!;
    [Resolved]
    private IDialogContainer dialog { get; set; } = null!;

    public DrawableMIDlet(DatabasedMIDletInfo midlet)
        : base(midlet)
    {
        // A height of 70 leaves a 5-unit margin above and below the 60-unit icon and text column,
        // since both sit at Y = 5.
        Height = 70;
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        AddInternal(new MIDletIcon(Model)
        {
            X = 5,
            Y = 5,
            Width = 60,
            Height = 60,
        });
        // The left padding of 70 clears the icon (X 5 plus width 60) and adds a 5-unit gap before
        // the text.
        AddInternal(new FillFlowContainer
        {
            Y = 5,
            Height = 60,
            Padding = new MarginPadding { Left = 70 },
            RelativeSizeAxes = Axes.X,
            Direction = FillDirection.Vertical,
            Children = new[]
            {
                nameText,
                new SpriteText { Text = Model.Vendor },
                new SpriteText { Text = Model.Version },
            }
        });
        nameText.Current = Model.DisplayableName;
    }

    public override void SelectTriggered()
    {
        // The file is checked on every selection because it may have been moved or deleted since
        // import; the loader receives Model.Detach() rather than the list's own instance.
        if (File.Exists(Model.JarPath))
            menu.Push(new LoaderScreen(new MIDletIntent(Model.Detach())));
        else
            toasts.Push(ToastType.Error, NO_FILE_MESSAGE);
    }

    public MLMenuItem[]? PositionalContextMenuItems => new[]
    {
        new MLMenuItem("Settings", () => menu.Push(new MIDletSetupScreen(Model))),
        new MLMenuItem("Advanced run", () => menu.Push(new AdvancedRunScreen(Model))),
        new MLMenuItem("RTA mode", () => menu.Push(new RtaRunScreen(Model))),
        new MLMenuItem("Go to JAR file", () => host.PresentFileExternally(Model.JarPath)),
        new MLMenuItem("Forget this MIDlet", () =>
        {
            // The popover is hidden before the dialog opens, and the removal runs only if the user
            // confirms.
            this.HideBellePopover();
            dialog.PushYesNo("Forget this MIDlet?",
                "It will be removed from this list. The data won't be touched, so if you import it back, everything will wait for you.",
                forgetCore);
        }),
        new MLMenuItem("Delete with data", () =>
        {
            this.HideBellePopover();
            dialog.PushYesNo("Delete this MIDlet?",
                "Records, replays, screenshots and all settings will be deleted. JAR file won't be touched.",
                deleteCore);
        }),
    };

    public MLMenuItem[]? NonPositionalContextMenuItems => null;

    private void forgetCore()
    {
        midlets.MIDletsList.Remove(Model);
        midlets.SaveList();
    }

    private void deleteCore()
    {
        // Data lives in a folder named after the JAR's SHA-1 under midlets storage; it is deleted
        // before the list entry is removed and the list is saved, and the JAR file itself is left
        // in place.
        host.Storage.GetStorageForDirectory("midlets")
            .DeleteDirectory(Model.JarSHA1);
        midlets.MIDletsList.Remove(Model);
        midlets.SaveList();
    }
}
