/*
 * Builds the soft-key bar along the bottom of the screen and fills its three one-third-width slots
 * with buttons for the current commands. load reads the placement setting once to choose which
 * side holds the negative and auxiliary slots, with the positive slot always centred.
 * UpdateCommands groups commands by type, gives the negative and positive slots their best
 * candidates, and puts what is left into the auxiliary slot, as one button or as a menu button.
 */
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Lcdui.Commands;
using MahoLator.Game.Models;
using MahoLator.Game.Utils;
using osu.Framework.Allocation;
using osu.Framework.Extensions.EnumExtensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Graphics.Lcdui;

public sealed partial class DrawableScreenMenu : MLPopoverContainer
{
    private Container negativeCommandContainer = null!;
    private Container positiveCommandContainer = null!;
    private Container auxCommandContainer = null!;

    /// <summary>
    /// Command type codes; the values match the SCREEN through ITEM constants of the MIDP lcdui
    /// Command class, and both updateCommands and GetCommandIcon switch on them.
    /// </summary>
    public const int SCREEN = 1;
    public const int BACK = 2;
    public const int CANCEL = 3;
    public const int OK = 4;
    public const int HELP = 5;
    public const int STOP = 6;
    public const int EXIT = 7;
    public const int ITEM = 8;

    public DrawableScreenMenu()
    {
        RelativeSizeAxes = Axes.Both;
    }

    [BackgroundDependencyLoader]
    private void load(MLConfig config, RuntimeMIDletInfo midlet)
    {
        Anchor leftAnchor;
        Anchor rightAnchor;
        var commandsPlacement = config.Get<CommandsPlacement>(MLGlobalSetting.CommandsPlacement);
        // Classic puts the negative slot on the right and the auxiliary slot on the left;
        // BelleStyle swaps them. Any other setting value throws.
        switch (commandsPlacement)
        {
            case CommandsPlacement.Classic:
                leftAnchor = Anchor.CentreLeft;
                rightAnchor = Anchor.CentreRight;
                break;
            case CommandsPlacement.BelleStyle:
                leftAnchor = Anchor.CentreRight;
                rightAnchor = Anchor.CentreLeft;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        Add(new Container
        {
            Name = "Commands panel",
            RelativeSizeAxes = Axes.X,
            Height = midlet.SoftKeysPanelHeight.Value,
            Anchor = Anchor.BottomLeft,
            Origin = Anchor.BottomLeft,
            Children = new Drawable[]
            {
                new BelleBarBody
                {
                    RelativeSizeAxes = Axes.Both
                },
                negativeCommandContainer = new Container
                {
                    RelativeSizeAxes = Axes.Both,
                    Width = 1f / 3,
                    Anchor = rightAnchor,
                    Origin = rightAnchor
                },
                positiveCommandContainer = new Container
                {
                    RelativeSizeAxes = Axes.Both,
                    Width = 1f / 3,
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre
                },
                auxCommandContainer = new Container
                {
                    RelativeSizeAxes = Axes.Both,
                    Width = 1f / 3,
                    Anchor = leftAnchor,
                    Origin = leftAnchor
                }
            }
        });
    }

    public void UpdateCommands(MLCommand[]? commands)
    {
        // A null array is treated as empty, which clears all three slots.
        commands ??= Array.Empty<MLCommand>();
        Scheduler.RunOnUpdateBlocking(updateCommands, commands);
    }

    private void updateCommands(MLCommand[] commands)
    {
        List<MLCommand> negatives = new();
        List<MLCommand> positives = new();
        List<MLCommand> generals = new();

        // Types outside the eight known codes match no case and get no button.
        foreach (var command in commands)
        {
            switch (command.CommandType)
            {
                case BACK:
                case CANCEL:
                case STOP:
                case EXIT:
                    negatives.Add(command);
                    break;
                case OK:
                    positives.Add(command);
                    break;
                case SCREEN:
                case HELP:
                case ITEM:
                    generals.Add(command);
                    break;
            }
        }

        // Lower Priority values come first; among negatives with equal priority the lower type
        // code wins, so BACK (2) beats CANCEL (3), STOP (6) and EXIT (7).
        negatives = negatives.OrderBy(x => x.Priority).ThenBy(x => x.CommandType).ToList();
        positives = positives.OrderBy(x => x.Priority).ToList();

        positiveCommandContainer.Clear();
        negativeCommandContainer.Clear();
        auxCommandContainer.Clear();

        bool addedPositive = false;
        bool addedNegative = false;

        if (positives.Count > 0)
        {
            positiveCommandContainer.Child = new CommandButton(positives[0], positiveCommandContainer.Anchor, CommandMeaning.Positive);
            positives.RemoveAt(0);
            addedPositive = true;
        }

        if (negatives.Count > 0)
        {
            negativeCommandContainer.Child = new CommandButton(negatives[0], negativeCommandContainer.Anchor, CommandMeaning.Negative);
            negatives.RemoveAt(0);
            addedNegative = true;
        }

        // Leftover negatives and positives join the general pool. OrderBy is stable, so at equal
        // priority screen, help and item commands stay ahead of leftover negatives, which stay
        // ahead of leftover positives.
        generals.AddRange(negatives);
        generals.AddRange(positives);
        generals = generals.OrderBy(x => x.Priority).ToList();
        if (generals.Count == 0)
            return;

        // Empty slots are filled from the pool negative first, then positive, returning once the
        // pool runs out. With only SCREEN (priority 1) and HELP (priority 2), SCREEN takes the
        // negative slot, HELP the positive slot, and the auxiliary slot stays empty.
        if (!addedNegative)
        {
            negativeCommandContainer.Child = new CommandButton(generals[0], negativeCommandContainer.Anchor, CommandMeaning.Negative);
            generals.RemoveAt(0);
        }

        if (generals.Count == 0)
            return;

        if (!addedPositive)
        {
            positiveCommandContainer.Child = new CommandButton(generals[0], positiveCommandContainer.Anchor, CommandMeaning.Positive);
            generals.RemoveAt(0);
        }

        if (generals.Count == 0)
            return;

        // Example: OK (priority 1), BACK (2), EXIT (1) and SCREEN (3) give EXIT to the negative
        // slot and OK to the positive slot; the pool sorts to BACK, SCREEN, so the auxiliary slot
        // gets a menu button holding both.
        if (generals.Count == 1)
            auxCommandContainer.Child = new CommandButton(generals[0], auxCommandContainer.Anchor, CommandMeaning.Auxiliary);
        else
            auxCommandContainer.Child = new CommandsMenuButton(generals.ToArray(), auxCommandContainer.Anchor);
    }

    /// <summary>
    /// Unknown type codes fall back to the plain circle that CANCEL also uses.
    /// </summary>
    public static IconUsage GetCommandIcon(int commandType)
    {
        return commandType switch
        {
            SCREEN => FontAwesome.Solid.DotCircle,
            BACK => FontAwesome.Solid.ArrowLeft,
            CANCEL => FontAwesome.Solid.Circle,
            OK => FontAwesome.Solid.Check,
            HELP => FontAwesome.Solid.Question,
            STOP => FontAwesome.Solid.Stop,
            EXIT => FontAwesome.Regular.TimesCircle,
            ITEM => FontAwesome.Solid.PlusCircle,
            _ => FontAwesome.Solid.Circle
        };
    }
}
