/*
 * Top level of the record store explorer: lists each vendor directory under rms and pushes a
 * MIDlet list for the chosen one. Names are shown decoded, but the encoded directory name is what
 * gets passed on, because RmsMIDletsScreen builds its storage path from it.
 */
using System.Linq;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Lists;
using MahoLator.Game.Models;
using MahoTrans.Utils;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Platform;
using osu.Framework.Screens;

namespace MahoLator.Game.Ui.Rms;

public partial class RmsVendorsScreen : ScreenWithHeader
{
    protected override string Title => "RMS explorer";

    [BackgroundDependencyLoader]
    private void load(GameHost host)
    {
        // The vendor list is read once at load; this screen does not refresh it on resuming.
        var midlets = host.Storage.GetStorageForDirectory("rms").GetDirectories("").ToList();

        if (midlets.Count == 0)
            Content.Child = new EmptyState("There are no records", "No MIDlets saved any data.");
        else
            Content.Child = new MLScrollContainer
            {
                RelativeSizeAxes = Axes.Both,
                Child = new BelleOptionsList
                {
                    ItemsList = midlets.Select(x => new MLMenuItem(x.DecodeBase64(), () => open(x))),
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y
                }
            };
    }

    private void open(string vendor)
    {
        this.Push(new RmsMIDletsScreen(vendor));
    }
}
