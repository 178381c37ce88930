using System.IO;
using MahoLator.Game.Graphics.Belle.Bodies;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Input.Events;

namespace MahoLator.Game.Graphics.Belle.Files;

public partial class BelleDirectoryItem : DirectorySelectorDirectory
{
    /// <summary>
    /// The higher depth draws the body behind the row's icon and text.
    /// </summary>
    protected readonly BelleMultiFocusBody Body = new()
    {
        Depth = 1001,
    };

    public BelleDirectoryItem(DirectoryInfo directory, string displayName = null)
        : base(directory, displayName)
    {
    }

    protected override void LoadComplete()
    {
        // This must run before AddInternal(Body). InternalChild only resolves while there is a
        // single internal child.
        BelleFileSelector.ModifySizing(InternalChild);

        // The X auto-size must be cleared before the X axis can be relative. The row then spans
        // the full width instead of fitting its text.
        AutoSizeAxes &= ~Axes.X;
        RelativeSizeAxes = Axes.X;
        Width = 1;

        AddInternal(Body);

        base.LoadComplete();
    }

    /// <summary>
    /// A name that keeps a separator, such as a filesystem root like "C:\" or "/", gets the
    /// database icon.
    /// </summary>
    protected override IconUsage? Icon => Directory.Name.Contains(Path.DirectorySeparatorChar)
        ? FontAwesome.Solid.Database
        : FontAwesome.Regular.Folder;

    protected override SpriteText CreateSpriteText() => new SpriteText
    {
        Font = BelleFonts.LightNokiaSans,
    };

    public override bool AcceptsFocus => true;
    public override bool HandleNonPositionalInput => true;

    protected override void OnFocus(FocusEvent e)
    {
        Body.Focused.Value = true;
    }

    protected override void OnFocusLost(FocusLostEvent e)
    {
        Body.Focused.Value = false;
    }

    /// <summary>
    /// Enter only shows the pressed state. The click fires on release, and only while this item
    /// still has focus.
    /// </summary>
    protected override bool OnKeyDown(KeyDownEvent e)
    {
        if (!HasFocus)
            return false;

        if (e.Key == osuTK.Input.Key.Enter)
        {
            Body.Pressed.Value = true;
            return true;
        }

        return false;
    }

    protected override void OnKeyUp(KeyUpEvent e)
    {
        if (e.Key == osuTK.Input.Key.Enter && HasFocus)
        {
            Body.Pressed.Value = false;
            TriggerClick();
        }
    }

    /// <summary>
    /// Gamepad Button3 behaves the same as Enter.
    /// </summary>
    protected override bool OnJoystickPress(JoystickPressEvent e)
    {
        if (!HasFocus)
            return false;

        if (e.Button == osu.Framework.Input.JoystickButton.Button3)
        {
            Body.Pressed.Value = true;
            return true;
        }

        return false;
    }

    protected override void OnJoystickRelease(JoystickReleaseEvent e)
    {
        if (e.Button == osu.Framework.Input.JoystickButton.Button3 && HasFocus)
        {
            Body.Pressed.Value = false;
            TriggerClick();
        }
    }
}
