/*
 * Lists the saved MIDlet keyboard layouts and offers creating, cloning, editing and deleting them.
 * Each action goes through the layouts manager and then either pushes a LayoutSetupScreen for the
 * affected layout or rebuilds the list in place. The list is rebuilt from scratch from the
 * manager's descriptors on first load, after every in-place change, and whenever the screen is
 * resumed. Because of that last rebuild, changes made in a pushed setup screen, such as a rename
 * or a newly created layout, appear on return.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Screens;
using osuTK;

namespace MahoLator.Game.Ui.Settings.MIDletBindings;

public partial class LayoutsScreen : ScreenWithHeader
{
    /// <summary>
    /// Holds one row per layout; it is created in the constructor and refilled only by reloadList.
    /// </summary>
    private readonly FillFlowContainer flow;

    protected override string Title => "MIDlet keyboard layouts";

    [Resolved]
    private IDialogContainer dialog { get; set; } = null!;

    /// <summary>
    /// Unlike in LayoutSetupScreen, this is resolved without CanBeNull, so this screen needs a
    /// manager to be available when it loads.
    /// </summary>
    [Resolved]
    private MIDletLayoutsManager layouts { get; set; } = null!;

    public LayoutsScreen()
    {
        flow = new FillFlowContainer
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Direction = FillDirection.Vertical,
            Spacing = new Vector2(5)
        };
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
                    Text = "Create",
                    Children =
                    [
                        new BelleButton
                        {
                            RelativeSizeAxes = Axes.X,
                            Height = 40,
                            Text = "Create empty",
                            Action = () => dialog.PushText
                            (
                                "Enter name for new layout",
                                "Create",
                                (n) =>
                                {
                                    // The entered text is passed on as the name with no checks
                                    // here. The new layout opens straight in the setup screen, and
                                    // this list picks it up on resume.
                                    var newLayout = layouts.AddEmpty(n);
                                    this.Push(new LayoutSetupScreen(newLayout));
                                }
                            )
                        },
                        new BelleButton
                        {
                            RelativeSizeAxes = Axes.X,
                            Height = 40,
                            Text = "Clone default Nokia / SE layout",
                            Action = () => dialog.PushText
                            (
                                "Enter name for new layout",
                                "Create",
                                n =>
                                {
                                    // Same flow as the button above, but the layout is created
                                    // through DupNokia instead of AddEmpty.
                                    var newLayout = layouts.DupNokia(n);
                                    this.Push(new LayoutSetupScreen(newLayout));
                                }
                            )
                        }
                    ]
                },
                new BelleSection
                {
                    Text = "Edit",
                    Child = flow
                }
            }
        };

        // Load is called before the first reloadList, so the initial list reflects whatever state
        // the manager holds after loading.
        layouts.Load();
        reloadList();
    }

    public override void OnResuming(ScreenTransitionEvent e)
    {
        base.OnResuming(e);

        // Rebuilds after returning from a pushed screen, so new, renamed or otherwise edited
        // layouts show up.
        reloadList();
    }

    private void reloadList()
    {
        // Drops every existing row, together with its button actions, before recreating them from
        // the manager.
        flow.Clear();

        foreach (var descriptor in layouts.GetAll())
        {
            // The buttons below capture only the id, so each row's actions target its own layout
            // and look up current data when clicked.
            var id = descriptor.Id;

            flow.Add(new Container
            {
                RelativeSizeAxes = Axes.X,
                Height = 40,
                Children =
                [
                    new SpriteText
                    {
                        // The name sits at the left of the 40-high row, while the button group is
                        // anchored to the row's top-right corner.
                        Text = descriptor.Name,
                        X = 5,
                        Y = 10
                    },
                    new FillFlowContainer
                    {
                        AutoSizeAxes = Axes.Both,
                        Anchor = osu.Framework.Graphics.Anchor.TopRight,
                        Origin = osu.Framework.Graphics.Anchor.TopRight,
                        Spacing = new Vector2(5),
                        Children =
                        [
                            new BelleButton
                            {
                                // Edit looks the layout up again by id and opens the first element
                                // of the returned tuple in the setup screen.
                                Width = 100,
                                Height = 40,
                                Text = "Edit",
                                Action = () => this.Push(new LayoutSetupScreen(layouts.GetLayout(id).Item1))
                            },
                            new BelleButton
                            {
                                Width = 100,
                                Height = 40,
                                Text = "Clone",
                                Action = () =>
                                {
                                    // Cloning involves no screen change, so the list must be
                                    // rebuilt right away to show the copy.
                                    layouts.Dup(id);
                                    reloadList();
                                }
                            },
                            new BelleButton
                            {
                                Width = 40,
                                Height = 40,
                                Icon = FontAwesome.Solid.TrashAlt,
                                Action = () => dialog.PushYesNo
                                (
                                    "Delete the layout?",
                                    "If some MIDlets used it, you will have to reconfigure them.",
                                    () =>
                                    {
                                        // Runs only after the user confirms the dialog; the list
                                        // is then rebuilt so the deleted row disappears.
                                        layouts.Delete(id);
                                        reloadList();
                                    }
                                )
                            }
                        ]
                    }
                ]
            });
        }
    }
}
