/*
 * A full-width clickable row that toggles one panel type in the panels manager, showing an icon,
 * the description of the panel's action and its key bindings.
 */
using System;
using System.Linq;
using MahoLator.Game.Graphics.Belle.Bases;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class PanelToggleButton : BelleClickableBase
{
    /// <summary>
    /// Must appear as a Panel in the manager's AvailablePanels, since load looks up its action with
    /// First, which throws otherwise.
    /// </summary>
    private readonly Type panelType;

    [Resolved]
    private PanelsManager panels { get; set; } = null!;

    public PanelToggleButton(IconUsage icon, Type panelType)
    {
        this.panelType = panelType;
        RelativeSizeAxes = Axes.X;
        Height = 40;

        AddInternal(new SpriteIcon
        {
            Size = new Vector2(20),
            Anchor = Anchor.CentreLeft,
            Origin = Anchor.CentreLeft,
            X = 10,
            Icon = icon
        });
    }

    [BackgroundDependencyLoader]
    private void load(MLKeyBindings<RunnerAction>? bindingContainer)
    {
        // Without a binding container only the icon is shown, with no label and no bindings.
        if (bindingContainer is null) return;

        var action = panels.AvailablePanels.First(x => x.Panel == panelType).Action;

        AddInternal(new SpriteText
        {
            Anchor = Anchor.CentreLeft,
            Origin = Anchor.CentreLeft,
            X = 40,
            Text = action.GetLocalisableDescription(),
        });

        // Right-aligned 10 units in, mirroring the icon's 10-unit left inset.
        var bindings = bindingContainer.GetBindings(action);
        bindings.Anchor = Anchor.CentreRight;
        bindings.Origin = Anchor.CentreRight;
        bindings.X = -10;
        AddInternal(bindings);
    }

    protected override void SelectAction()
    {
        panels.TogglePanel(panelType);
    }
}
