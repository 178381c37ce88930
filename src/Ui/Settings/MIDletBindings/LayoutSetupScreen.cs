/*
 * Edits one MIDlet keyboard layout: its name, the set of keycodes it contains, and the entry
 * points to the binding and physical-layout editors. The name goes through a bindable that writes
 * back to the layout once loading completes. New keycodes are checked in a text dialog before
 * being added both to the layout and to a row list kept in keycode order. The layout is cached for
 * the child screens opened from here, and the manager, when present, saves it whenever this screen
 * is left or returned to.
 */
using System;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Fields;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Screens;

namespace MahoLator.Game.Ui.Settings.MIDletBindings;

public partial class LayoutSetupScreen : ScreenWithHeader
{
    protected override string Title => "MIDlet keyboard layout";

    /// <summary>
    /// Cached so screens pushed from here, such as LayoutBindsScreen, can resolve this same layout
    /// through injection.
    /// </summary>
    [CachedAttribute]
    public readonly MIDletKeyboardLayout Layout;

    /// <summary>
    /// Local holder for the name, so either the editable field or the read-only text can bind to
    /// it.
    /// </summary>
    private readonly Bindable<string> _layoutName;

    [Resolved]
    private IDialogContainer dialog { get; set; } = null!;

    [Resolved]
    private IToastsContainer toasts { get; set; } = null!;

    /// <summary>
    /// The manager may be absent, so every save below is null-conditional and is skipped without
    /// one.
    /// </summary>
    [Resolved(CanBeNull = true)]
    private MIDletLayoutsManager layouts { get; set; } = null!;

    private readonly FillFlowContainer<MIDletKeyNameRow> keysFlow = new FillFlowContainer<MIDletKeyNameRow>
    {
        AutoSizeAxes = Axes.Both,
        Direction = FillDirection.Vertical,
        Spacing = new osuTK.Vector2(3)
    };

    public LayoutSetupScreen(MIDletKeyboardLayout layout)
    {
        Layout = layout;
        _layoutName = new Bindable<string>(layout.LayoutName);
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        Content.Child = new MLScrollContainer(Direction.Vertical)
        {
            RelativeSizeAxes = Axes.Both,

            Child = new NavigableForm
            {
                new BelleSection
                {
                    // Locked layouts show the name as plain text bound to the same bindable, so it
                    // cannot be edited.
                    Text = "Layout name",
                    Child = Layout.Locked
                        ? new SpriteText { Current = _layoutName }
                        : new BelleTextField
                        {
                            Current = _layoutName,
                            Width = 400
                        }
                },
                new BelleSection
                {
                    Text = "Keys in layout",
                    Children =
                    [
                        keysFlow,
                        createAddButton()
                    ]
                },
                new BelleSection
                {
                    Text = "Customization",
                    Children =
                    [
                        new TextFlowContainer
                        {
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Text = "Once you set available keys in the layout, you can assign bindings and positions for them."
                        },
                        new BelleButton
                        {
                            RelativeSizeAxes = Axes.X,
                            Height = 40,
                            Text = "Change bindings",
                            Action = () => this.Push(new LayoutBindsScreen())
                        },
                        new BelleButton
                        {
                            RelativeSizeAxes = Axes.X,
                            Height = 40,
                            Text = "Change physical layout",
                            Action = () => this.Push(new PhysicalLayoutScreen())
                        }
                    ]
                }
            }
        };

        // Builds one row per keycode already in the layout, using the same ordered insertion as
        // newly added keys.
        foreach (var (key, description) in Layout.Keys)
            addRowFor(key);
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        // The handler is subscribed only after load, and the bindable already starts with the
        // current name, so nothing is written back until the user edits the field.
        _layoutName.ValueChanged += e => Layout.LayoutName = e.NewValue;
    }

    public override bool OnExiting(ScreenExitEvent e)
    {
        // Persists edits, including name changes, when this screen is popped.
        layouts?.Save(Layout.Id);

        return base.OnExiting(e);
    }

    public override void OnResuming(ScreenTransitionEvent e)
    {
        // Resuming means a pushed child screen was just left, so the changes made there are saved
        // here.
        layouts?.Save(Layout.Id);

        base.OnResuming(e);
    }

    private Drawable createAddButton()
    {
        // Locked layouts get a notice in place of the Add button.
        if (Layout.Locked)
            return new SpriteText
            {
                Text = "This layout is read-only."
            };

        return new BelleButton
        {
            Width = 470,
            Height = 40,
            Text = "Add",
            Action = () => dialog.PushText
            (
                "Enter keycode to add it",
                "Add",
                (kc) =>
                {
                    // Rejects anything that does not parse as an integer: "12" becomes 12, while
                    // "1.5" or an empty entry shows an error toast and adds nothing.
                    if (!int.TryParse(kc, out int code))
                    {
                        toasts.Push(ToastType.Error, "Number must be entered.");
                        return;
                    }

                    // Duplicate codes are refused with a warning, so each code gets at most one
                    // row.
                    if (Layout.Keys.ContainsKey(code))
                    {
                        toasts.Push(ToastType.Warning, "This keycode is already in the layout.");
                        return;
                    }

                    // The layout is updated first, then the row list mirrors the change.
                    Layout.AddKeyCode(code);
                    addRowFor(code);
                }
            )
        };
    }

    private void addRowFor(int key)
    {
        var row = new MIDletKeyNameRow(key);

        keysFlow.Add(row);
        // Depth and layout position both come from the keycode, which keeps the vertical flow
        // ordered by code whatever the insertion order: adding 3 after 5 still puts the row for 3
        // above the row for 5.
        keysFlow.ChangeChildDepth(row, -key);
        keysFlow.SetLayoutPosition(row, key);
    }
}
