using MahoLator.Game.EventsV2;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Bases;
using MahoLator.Game.Graphics.Lcdui.Commands;
using MahoLator.Game.Input;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using osuTK;

namespace MahoLator.Game.Graphics.Lcdui;

/// <summary>
/// One soft key of the commands bar, filling its slot. It shows the command's icon or label, as
/// the CommandLook setting says, and sends the command to the MIDlet on a click or on the LCDUI
/// command key of its side.
/// </summary>
public partial class CommandButton : BelleClickableBase, IKeyBindingHandler<LCDUIAction>
{
    private readonly MLCommand? command;
    private readonly IconUsage icon;
    private readonly string label;
    private readonly CommandMeaning meaning;

    [Resolved]
    private EventRouterV2 router { get; set; } = null!;

    [Resolved]
    private DrawableDisplayable displayable { get; set; } = null!;

    public CommandButton(MLCommand command, Anchor anchor, CommandMeaning meaning)
        : this(DrawableScreenMenu.GetCommandIcon(command.CommandType), command.Label, anchor, meaning)
    {
        this.command = command;
    }

    protected CommandButton(IconUsage icon, string label, Anchor anchor, CommandMeaning meaning)
    {
        this.icon = icon;
        this.label = label;
        this.meaning = meaning;

        RelativeSizeAxes = Axes.Both;
        Anchor = anchor;
        Origin = anchor;
    }

    [BackgroundDependencyLoader]
    private void load(MLConfig config)
    {
        Drawable face = config.Get<CommandLook>(MLGlobalSetting.CommandLook) == CommandLook.Icon
            ? new SpriteIcon { Icon = icon, Size = new Vector2(20) }
            : new SpriteText { Text = label, Font = BelleFonts.LightNokiaSans };

        // The face keeps to the outer side of a side slot, 10 units in, and to the middle of the
        // centre one; the affirmative command stands out in the accent colour.
        face.Anchor = Anchor;
        face.Origin = Anchor;
        face.X = Anchor == Anchor.CentreLeft ? 10 : Anchor == Anchor.CentreRight ? -10 : 0;
        face.Colour = meaning == CommandMeaning.Positive ? BelleColors.HeaderAccent : BelleColors.Text;
        AddInternal(face);
    }

    protected override void SelectAction() => Send(command!);

    protected void Send(MLCommand cmd) => router.LcduiCommand(displayable.JavaModel, cmd.Model);

    private LCDUIAction sideAction => Anchor switch
    {
        Anchor.CentreLeft => LCDUIAction.CommandLeft,
        Anchor.CentreRight => LCDUIAction.CommandRight,
        _ => LCDUIAction.CommandCenter,
    };

    public bool OnPressed(KeyBindingPressEvent<LCDUIAction> e) => e.Action == sideAction && PressKey(e.Repeat);

    /// <summary>
    /// As with Confirm, the command goes on release, and only after a press seen here.
    /// </summary>
    public void OnReleased(KeyBindingReleaseEvent<LCDUIAction> e)
    {
        if (e.Action == sideAction && ReleaseKey())
            SelectAction();
    }
}
