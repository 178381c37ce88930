/*
 * Edits the physical layout of a MIDlet keyboard layout, which is a list of rectangular groups
 * where each cell holds a key code or nothing. On load, each stored int?[,] array becomes a
 * ButtonsGroup whose cells are bindables set to the matching ButtonModel, and null cells become
 * ButtonModel.Null. The groups live in a bindable list shown by a rearrangeable list. Each group
 * draws a grid of dropdowns bound straight to its cells, so an edit changes the group in place.
 * Nothing is written back until OnExiting rebuilds the arrays from the current groups in list
 * order. A locked layout only shows an empty state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Fields;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osu.Framework.Screens;
using osuTK;
using osuTK.Graphics;

namespace MahoLator.Game.Ui.Settings.MIDletBindings;

public partial class PhysicalLayoutScreen : ScreenWithHeader
{
    /// <summary>
    /// Editable groups in display order; the list view is bound to this list, so dragging, adding
    /// and removing groups all change what OnExiting saves.
    /// </summary>
    private readonly BindableList<ButtonsGroup> groups = new BindableList<ButtonsGroup>();
    /// <summary>
    /// Key code to dropdown choice; its Values are the choices every cell dropdown offers.
    /// </summary>
    private readonly Dictionary<int, ButtonModel> models = new Dictionary<int, ButtonModel>();
    /// <summary>
    /// Size typed for the next new group. MinValue keeps it from going negative, and 0 counts as
    /// not entered, which Add group rejects.
    /// </summary>
    private readonly BindableInt newGroupWidth = new BindableInt(0) { MinValue = 0 };
    private readonly BindableInt newGroupHeight = new BindableInt(0) { MinValue = 0 };

    protected override string Title => $"Physical layout for {layout.LayoutName}";

    [Resolved]
    private MIDletKeyboardLayout layout { get; set; } = null!;

    [BackgroundDependencyLoader]
    private void load()
    {
        // Returning here leaves models and groups empty; OnExiting checks Locked again so that
        // empty list never replaces the stored layout.
        if (layout.Locked)
        {
            Content.Child = new EmptyState("This layout is read-only.", "Create a duplicate via input settings to edit it.");
            return;
        }

        // Entry 0 is set before the layout's keys, so a layout key of 0 would replace
        // ButtonModel.Null in the choices.
        models[0] = ButtonModel.Null;
        foreach (var kvp in layout.Keys)
            models[kvp.Key] = new ButtonModel(kvp.Key, kvp.Value);

        if (layout.PhysicalLayout is not null)
        {
            foreach (var source in layout.PhysicalLayout)
            {
                // Stored arrays are indexed [row, col], so the column count goes in as width and
                // the row count as height, in the same order as the Add group call. A 3-row,
                // 4-column array becomes new ButtonsGroup(4, 3).
                var group = new ButtonsGroup(source.GetLength(1), source.GetLength(0));

                for (int row = 0; row < source.GetLength(0); row++)
                {
                    for (int col = 0; col < source.GetLength(1); col++)
                    {
                        // A stored key code that is not in layout.Keys makes the dictionary lookup
                        // below throw.
                        int? keyCode = source[row, col];
                        if (keyCode is not null)
                            group.Buttons[row, col].Value = models[keyCode.Value];
                        else
                            group.Buttons[row, col].Value = ButtonModel.Null;
                    }
                }

                groups.Add(group);
            }
        }

        // The first row gives the group list all spare height, and the second row is the
        // auto-sized toolbar for adding groups.
        Content.Child = new GridContainer
        {
            RelativeSizeAxes = Axes.Both,
            RowDimensions = new[]
            {
                new Dimension(),
                new Dimension(GridSizeMode.AutoSize),
            },
            Content = new Drawable[][]
            {
                new Drawable[]
                {
                    new ButtonsGroupList(models.Values)
                    {
                        RelativeSizeAxes = Axes.Both,
                        Items = { BindTarget = groups },
                    }
                },
                new Drawable[]
                {
                    new GridContainer
                    {
                        // Columns in order: label, 100px width field, " x ", 100px height field,
                        // 10px gap, then the Add group button, which takes the remaining width.
                        RelativeSizeAxes = Axes.X,
                        Height = 32,
                        ColumnDimensions = new[]
                        {
                            new Dimension(GridSizeMode.AutoSize),
                            new Dimension(GridSizeMode.Absolute, 100f),
                            new Dimension(GridSizeMode.AutoSize),
                            new Dimension(GridSizeMode.Absolute, 100f),
                            new Dimension(GridSizeMode.Absolute, 10f),
                            new Dimension(),
                        },
                        Content = new Drawable[][]
                        {
                            new Drawable[]
                            {
                                new SpriteText
                                {
                                    Text = "Group width/height: ",
                                    Anchor = Anchor.Centre,
                                    Origin = Anchor.Centre,
                                },
                                new BelleIntegerField
                                {
                                    RelativeSizeAxes = Axes.X,
                                    PlaceholderText = "Width",
                                    CurrentNumber = newGroupWidth,
                                },
                                new SpriteText
                                {
                                    Text = " x ",
                                    Anchor = Anchor.Centre,
                                    Origin = Anchor.Centre,
                                },
                                new BelleIntegerField
                                {
                                    RelativeSizeAxes = Axes.X,
                                    PlaceholderText = "Height",
                                    CurrentNumber = newGroupHeight,
                                },
                                Empty(),
                                new BelleButton
                                {
                                    RelativeSizeAxes = Axes.X,
                                    Height = 32,
                                    Text = "Add group",
                                    Action = () =>
                                    {
                                        // Both sizes must be non-zero. With width 3 and height 0,
                                        // nothing is added and the fields keep their values.
                                        if (newGroupWidth.Value == 0 || newGroupHeight.Value == 0)
                                            return;

                                        groups.Add(new ButtonsGroup(newGroupWidth.Value, newGroupHeight.Value));
                                        // Both fields go back to 0 after each add, so the next
                                        // group needs both sizes typed again.
                                        newGroupWidth.Value = 0;
                                        newGroupHeight.Value = 0;
                                    }
                                },
                            },
                        },
                    },
                },
            },
        };
    }

    /// <summary>
    /// Saving happens here rather than per edit, so any exit from this screen commits the current
    /// groups and their order, unless the layout is read-only.
    /// </summary>
    public override bool OnExiting(ScreenExitEvent e)
    {
        // A locked layout was never loaded into groups, so its own groups stay.
        if (layout.Locked)
            return base.OnExiting(e);

        // With no groups, the layout stores null rather than an empty array.
        if (groups.Count == 0)
        {
            layout.PhysicalLayout = null;
        }
        else
        {
            // One array per group, in the list's current order, so dragging groups changes the
            // saved order.
            layout.PhysicalLayout = groups.Select(g =>
            {
                var result = new int?[g.Height, g.Width];

                // Every cell is written exactly once, so looping columns outside and rows inside
                // gives the same array as the reverse.
                for (int x = 0; x < g.Width; x++)
                {
                    for (int y = 0; y < g.Height; y++)
                    {
                        var model = g.Buttons[y, x].Value;
                        // ButtonModel.Null becomes an empty cell; any other choice stores its
                        // KeyCode.
                        result[y, x] = model == ButtonModel.Null ? null : model.KeyCode;
                    }
                }

                return result;
            }).ToArray()!;
        }

        return base.OnExiting(e);
    }

    private partial class ButtonsGroupList : RearrangeableListContainer<ButtonsGroup>
    {
        /// <summary>
        /// Reuses the same choice list for every group it creates, so all dropdowns offer the same
        /// keys.
        /// </summary>
        private readonly IEnumerable<ButtonModel> _buttonModels;

        public ButtonsGroupList(IEnumerable<ButtonModel> buttonModels)
        {
            _buttonModels = buttonModels;
        }

        protected override ScrollContainer<Drawable> CreateScrollContainer() => new MLScrollContainer(Direction.Vertical)
        {
            RelativeSizeAxes = Axes.Both,
            ScrollbarOverlapsContent = false,
        };

        protected override FillFlowContainer<RearrangeableListItem<ButtonsGroup>> CreateListFillFlowContainer() => new SearchContainer<RearrangeableListItem<ButtonsGroup>>
        {
            LayoutDuration = 200,
            LayoutEasing = Easing.OutQuint,
            Spacing = new Vector2(5),
        };

        protected override RearrangeableListItem<ButtonsGroup> CreateDrawable(ButtonsGroup item)
        {
            // The callback ignores its argument and removes the item captured here.
            return new DrawableButtonsGroup(item, m => Items.Remove(item), _buttonModels);
        }
    }

    private partial class DrawableButtonsGroup : RearrangeableListItem<ButtonsGroup>
    {
        /// <summary>
        /// Kept so IsDraggableAt can ask whether the pointer is over this handle.
        /// </summary>
        private readonly Drawable dragHandle;

        public DrawableButtonsGroup(ButtonsGroup item, Action<ButtonsGroup> removeAction, IEnumerable<ButtonModel> models)
            : base(item)
        {
            RelativeSizeAxes = Axes.X;
            AutoSizeAxes = Axes.Y;

            // The handle sits at the default top-left anchor, and the trash button sits top-right.
            // The grid's 40px horizontal padding matches their 40px width, so neither covers a
            // cell.
            AddInternal(dragHandle = new DraggableButton(FontAwesome.Solid.ArrowsAlt, "Drag to rearrange"));

            AddInternal(new DraggableButton(FontAwesome.Solid.TrashAlt, "Remove this group")
            {
                Action = () => removeAction(Model),
                Anchor = Anchor.TopRight,
                Origin = Anchor.TopRight,
            });

            // One grid row per group row, each row auto-sized to its 54px cells.
            var buttons = new Drawable[item.Buttons.GetLength(0)][];
            var dimensions = new Dimension[buttons.Length];

            for (int row = 0; row < item.Buttons.GetLength(0); row++)
            {
                buttons[row] = new Drawable[item.Buttons.GetLength(1)];
                dimensions[row] = new Dimension(GridSizeMode.AutoSize);

                for (int col = 0; col < item.Buttons.GetLength(1); col++)
                {
                    // Each cell is 54px high with 2px of padding, and a gray rounded background
                    // sits behind its dropdown.
                    buttons[row][col] = new Container
                    {
                        RelativeSizeAxes = Axes.X,
                        Height = 54,
                        Padding = new MarginPadding(2),
                        Child = new Container
                        {
                            RelativeSizeAxes = Axes.Both,
                            Masking = true,
                            CornerRadius = 10,
                            Children = new Drawable[]
                            {
                                new Box { Colour = Color4.Gray, RelativeSizeAxes = Axes.Both },
                                new Container
                                {
                                    RelativeSizeAxes = Axes.Both,
                                    Padding = new MarginPadding(5),
                                    Child = new BelleDropdown<ButtonModel>
                                    {
                                        Items = models,
                                        Current = item.Buttons[row, col],
                                        RelativeSizeAxes = Axes.X,
                                    },
                                },
                            },
                        },
                    };
                }
            }

            AddInternal(new GridContainer
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Padding = new MarginPadding
                {
                    Horizontal = 40,
                },
                Content = buttons,
                RowDimensions = dimensions,
            });
        }

        /// <summary>
        /// Dragging starts only over the handle, so clicks on dropdowns and the trash button reach
        /// them and don't begin a rearrange.
        /// </summary>
        protected override bool IsDraggableAt(Vector2 screenSpacePos) => dragHandle.IsHovered;
    }

    protected internal partial class DraggableButton : Container, IHasTooltip
    {
        /// <summary>
        /// Forced on so the button gets hover and click input; IsHovered on the drag handle depends
        /// on this.
        /// </summary>
        public override bool HandlePositionalInput => true;

        public Action? Action;

        public DraggableButton(IconUsage icon, string tooltip)
        {
            RelativeSizeAxes = Axes.Y;
            Width = 40;
            TooltipText = tooltip;

            AddInternal(new BelleMultiFocusBody());

            AddInternal(new SpriteIcon
            {
                Anchor = Anchor.Centre,
                Origin = Anchor.Centre,
                Size = new Vector2(25),
                Icon = icon,
            });
        }

        /// <summary>
        /// The click is always consumed, even when Action is null as on the drag handle, so it does
        /// not pass through to what lies beneath.
        /// </summary>
        protected override bool OnClick(osu.Framework.Input.Events.ClickEvent e)
        {
            Action?.Invoke();
            return true;
        }

        public LocalisableString TooltipText { get; }
    }
}
