/*
 * Builds an editable list of key bindings for one set of actions. Each action gets a labelled row
 * holding its current bindings plus an Add button, and the section ends with a reset button.
 * ChangeableBind shows one binding: clicking it opens the binding dialog to replace or remove it,
 * and its context menu deletes it. Every edit goes through the shared ICustomizableBindings object
 * that both types hold.
 */
namespace MahoLator.Game.Ui.Settings;

using System.Linq;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Bases;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Input;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Bindings;

public partial class BindingsSection<T> : BelleSection
    where T : struct
{
    private readonly ICustomizableBindings<T> bindings;

    [Resolved]
    private IDialogContainer dialog { get; set; } = null!;

    public BindingsSection(string header, ICustomizableBindings<T> bindings)
    {
        this.bindings = bindings;
        Text = header;
        // Runs before injection, but dialog is only read inside click callbacks, by which time it
        // is resolved.
        regenerate();
    }

    private void regenerate()
    {
        foreach (var x in bindings.AvailableActions)
        {
            var name = bindings.GetName(x);
            var flow = new FillFlowContainer
            {
                Direction = FillDirection.Horizontal,
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                ChildrenEnumerable = bindings.GetForAction(x).Select(y => new ChangeableBind<T>(y, bindings))
            };
            flow.Insert(1, new BelleButtonTabbableWrapper("Add", () => dialog.PushBinding(name, null, c =>
            {
                // Adds only the new row to this action's flow instead of rebuilding the section.
                var kb = bindings.Add(c, x);
                flow.Add(new ChangeableBind<T>(kb, bindings));
            })) { Width = 60, Height = 36, Margin = new MarginPadding { Left = 4 } });
            Add(new BelleLabelWrapper { Label = name, Child = flow });
        }
        Add(new BelleButtonTabbableWrapper("Reset all bindings in this section", reset) { Height = 40, RelativeSizeAxes = Axes.X });
    }

    private void reset()
    {
        // Removes every row, including the reset button, because existing rows would still hold
        // the replaced bindings.
        Clear();
        bindings.ResetToDefault();
        regenerate();
    }
}

public partial class ChangeableBind<T> : BelleClickableBase, IHasMLMenu
    where T : struct
{
    /// <summary>
    /// Not readonly: replacing a combination swaps in the binding that Add returns.
    /// </summary>
    private IKeyBinding kb;
    private readonly ICustomizableBindings<T> bindings;
    private readonly DrawableKeyCombination dkc;

    [Resolved]
    private IDialogContainer dialog { get; set; } = null!;

    public ChangeableBind(IKeyBinding kb, ICustomizableBindings<T> bindings)
    {
        AutoSizeAxes = Axes.Both;
        this.kb = kb;
        this.bindings = bindings;
        AddInternal(dkc = new DrawableKeyCombination { Combination = kb.KeyCombination, Margin = new MarginPadding { Horizontal = 4, Vertical = 2 } });
    }

    protected override void SelectAction()
        => dialog.PushBinding(
            bindings.GetName((T)kb.Action),
            dkc.Combination,
            c =>
            {
                dkc.Combination = c;
                // The argument (T)kb.Action below is evaluated before kb is reassigned, so the new
                // binding keeps the old binding's action.
                bindings.Remove(kb);
                kb = bindings.Add(c, (T)kb.Action);
            },
            removeBind);

    private void removeBind()
    {
        bindings.Remove(kb);
        // Expiring drops the row from the flow once its binding is gone.
        Expire();
    }

    public MLMenuItem[] PositionalContextMenuItems => [new("Delete", removeBind)];
    public MLMenuItem[] NonPositionalContextMenuItems => PositionalContextMenuItems;
}
