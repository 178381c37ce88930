/*
 * Settings section for the framework's built-in tablet handler. It binds an enable checkbox to the
 * handler and shows the connected tablet's name, updated whenever the handler reports a different
 * tablet.
 */
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Handlers.Tablet;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;

namespace MahoLator.Game.Ui.Settings;

public partial class TabletSection : BelleSection
{
    private readonly BelleLabelledText tabletInfo;
    private readonly IBindable<TabletInfo> tabletBindable;

    public TabletSection(ITabletHandler handler)
    {
        Text = "Built-in OpenTabletDriver";

        Add(new TextFlowContainer
        {
            AutoSizeAxes = Axes.Y,
            RelativeSizeAxes = Axes.X,
            Text =
                "Recommended to disable this and use external drivers. Leave this enabled if you want to bind pen/aux buttons of your tablet to emulator actions. Read through OTD docs if you have issues."
        });

        Add(new BelleCheckBox
        {
            Text = "Enable",
            Current = handler.Enabled,
            RelativeSizeAxes = Axes.X
        });

        Add(tabletInfo = new BelleLabelledText
        {
            Label = "Connected tablet"
        });

        // A bound copy lets this section listen to tablet changes without handing the handler's
        // own bindable to the UI.
        tabletBindable = handler.Tablet.GetBoundCopy();
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();
        // Schedule moves the label update onto this drawable's update thread, and the immediate
        // first run shows the current state.
        tabletBindable.BindValueChanged(e => Schedule(updateTabletInfo, e.NewValue), true);
    }

    private void updateTabletInfo(TabletInfo ti)
    {
        // A null tablet means none is connected.
        if (ti == null)
        {
            tabletInfo.Text = "No tablet connected";
            return;
        }

        tabletInfo.Text = ti.Name;
    }
}
