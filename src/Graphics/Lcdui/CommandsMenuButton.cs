using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Lists;
using MahoLator.Game.Graphics.Lcdui.Commands;
using MahoLator.Game.Models;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Graphics.Lcdui;

/// <summary>
/// The soft key that groups the commands left without a slot of their own. It opens a list of them
/// above the bar, and picking one sends it and closes the list.
/// </summary>
public partial class CommandsMenuButton : CommandButton, IHasBellePopover
{
    private readonly MLCommand[] commands;

    public CommandsMenuButton(MLCommand[] commands, Anchor anchor)
        : base(FontAwesome.Solid.Bars, "Menu", anchor, CommandMeaning.Auxiliary)
    {
        this.commands = commands;
    }

    protected override void SelectAction() => this.ShowPopover();

    public BellePopover GetPopover() => new BellePopover
    {
        Child = new Container
        {
            Width = 250,
            AutoSizeAxes = Axes.Y,
            Child = new BelleOptionsList
            {
                ItemsList = commands.Select(c => new MLMenuItem(c.Label, () =>
                {
                    Send(c);
                    this.HideBellePopover();
                })).ToArray(),
            },
        },
    };
}
