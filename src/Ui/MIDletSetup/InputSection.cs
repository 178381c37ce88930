/*
 * Lets the user pick a keyboard layout for a MIDlet from the layouts manager's list. The stored
 * layout id is looked up in load. If no entry matches, an entry with an empty Guid, labelled as no
 * selected layout, is added at the top and selected. From LoadComplete onward, choices in the
 * dropdown are written back to the MIDlet record.
 */
using System;
using System.Linq;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Input;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.MIDletSetup;

public class InputSection : BelleSection
{
    private readonly Bindable<MIDletLayoutsManager.LayoutDescriptor> selectedLayout = new(default(MIDletLayoutsManager.LayoutDescriptor));

    public InputSection()
    {
        Text = "Input settings";
    }

    [BackgroundDependencyLoader]
    private void load(MIDletLayoutsManager layouts)
    {
        var items = layouts.GetAll();
        // If several layouts share the id, the first match is selected.
        var found = items.Where(x => x.Id == midlet.Layout.Value).ToList();

        if (found.Count != 0)
        {
            selectedLayout.Value = found[0];
        }
        else
        {
            var nothing = new MIDletLayoutsManager.LayoutDescriptor(Guid.Empty, $"{FontAwesome.Solid.Ban.Icon} No selected layout");
            selectedLayout.Value = nothing;
            items = items.Prepend(nothing).ToArray();
        }

        Add(new BelleLabelWrapper
        {
            Label = "Keyboard layout",
            Child = new BelleDropdown<MIDletLayoutsManager.LayoutDescriptor>
            {
                Items = items,
                Current = selectedLayout,
                Width = 300,
            },
        });
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        // This handler is not invoked for the initial value, so the selection made in load writes
        // nothing back. Choosing the empty-Guid entry also leaves midlet.Layout unchanged.
        selectedLayout.ValueChanged += e =>
        {
            if (e.NewValue.Id != Guid.Empty)
                midlet.Layout.Value = e.NewValue.Id;
        };
    }

    [Resolved]
    private DatabasedMIDletInfo midlet { get; set; } = null!;
}
