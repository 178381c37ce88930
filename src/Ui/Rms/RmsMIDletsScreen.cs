/*
 * Lists the MIDlets that saved record data under one vendor and opens the record view for the
 * chosen one. The vendor arrives as its encoded directory name. MIDlet names are decoded for
 * display, and the decoded names are passed on to RmsViewScreen, which encodes them again to find
 * storage. The list is built on load and checked again on resuming, so a deletion made on a pushed
 * screen shows up on return.
 */
using System.Collections.Generic;
using System.Linq;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Lists;
using MahoLator.Game.Models;
using MahoTrans.Utils;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Localisation;
using osu.Framework.Screens;

namespace MahoLator.Game.Ui.Rms;

public partial class RmsMIDletsScreen(string vendor) : ScreenWithHeader
{
    protected override string Title => $"RMS explorer ({vendor.DecodeBase64()})";

    private List<string>? midlets;

    [BackgroundDependencyLoader]
    private void load()
    {
        refresh();
    }

    private void refresh()
    {
        // Each subdirectory of rms/<vendor> is one MIDlet; the directory names are base64-encoded
        // and are decoded here so the list holds readable names.
        var newMidlets = Host.Storage.GetStorageForDirectory($"rms/{vendor}").GetDirectories("")
            .Select(x => x.DecodeBase64()).ToList();

        if (midlets is not null)
        {
            // Resuming with the same names in the same order keeps the existing list instead of
            // rebuilding it.
            if (midlets.SequenceEqual(newMidlets))
                return;

            midlets = newMidlets;
        }
        else
            midlets = newMidlets;

        if (midlets.Count == 0)
        {
            Content.Child = new EmptyState("There are no records", "No MIDlets saved any data.");
            return;
        }

        Content.Child = new MLScrollContainer
        {
            RelativeSizeAxes = Axes.Both,
            Child = new BelleOptionsList
            {
                ItemsList = midlets.Select(x => new MLMenuItem(x, () => open(x))),
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y
            }
        };
    }

    private void open(string midlet)
    {
        // Both names are passed decoded; RmsViewScreen encodes them back with AsBase64 to build
        // its storage path.
        this.Push(new RmsViewScreen(vendor.DecodeBase64(), midlet));
    }

    public override void OnResuming(ScreenTransitionEvent e)
    {
        base.OnResuming(e);
        refresh();
    }
}
