/*
 * Base for dockable runner panels: each one binds its position to the panels manager and keeps a
 * context menu that is rebuilt whenever the position changes, offering moves to every other
 * position and a close entry.
 */
using System;
using System.Collections.Generic;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Toasts;
using MahoLator.Game.Input;
using MahoLator.Game.Models;
using MahoLator.Game.Utils;
using MahoTrans.Runtime;
using osu.Framework.Allocation;
using osu.Framework.Audio;
using osu.Framework.Bindables;
using osu.Framework.Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace MahoLator.Game.Ui.Runner.Components;

public abstract partial class RunnerPanel : CompositeDrawable, IHasMLMenu
{
    public abstract float HorizontalWeight { get; }

    /// <summary>
    /// Cached so descendants can resolve this panel's position; it starts at Left until load binds
    /// it to the manager's value.
    /// </summary>
    [Cached]
    protected readonly Bindable<PanelPosition> PanelPosition = new(Components.PanelPosition.Left);

    public virtual bool CanClose => true;
    public override bool HandlePositionalInput => true;

    public MLMenuItem[] PositionalContextMenuItems { get; set; } = null!;
    public MLMenuItem[] NonPositionalContextMenuItems => null!;

    [Resolved]
    private PanelsManager panels { get; set; } = null!;

    [BackgroundDependencyLoader]
    private void load()
    {
        PanelPosition.BindTo(panels.GetPositionFor(this));
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();
        PanelPosition.BindValueChanged(e =>
        {
            var list = new List<MLMenuItem>();

            // The current position is skipped, so a panel at Left lists every other enum value but
            // not Left.
            foreach (var pos in Enum.GetValues<PanelPosition>())
            {
                if (pos == e.NewValue) continue;

                list.Add(new MLMenuItem(pos switch
                {
                    Components.PanelPosition.Left => "Move to left",
                    Components.PanelPosition.Bottom => "Move to bottom",
                    Components.PanelPosition.Right => "Move to right",
                    Components.PanelPosition.Floating => "Move to window",
                    _ => "",
                }, () =>
                {
                    // Each foreach iteration captures its own pos; setting Value flows through the
                    // binding back to the manager.
                    PanelPosition.Value = pos;
                }));
            }

            list.Add(new MLMenuItem("Close panel", () =>
            {
                // The concrete subclass type is the key passed to the manager.
                panels.TogglePanel(GetType());
            }));

            PositionalContextMenuItems = list.ToArray();
        }, true);
    }
}
