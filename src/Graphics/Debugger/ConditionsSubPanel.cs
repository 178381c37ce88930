/*
 * Lets the user build and view the debugger's list of pause conditions. The constructor lays out a
 * 215-wide left column, which holds the condition list under a 60-high row of debugger buttons,
 * beside an "Add condition" area. load then fills that area from the loaded JVM classes with three
 * forms, each a dropdown plus a button. Each button wraps its dropdown's current value in a
 * condition and passes it to add, which appends it to the debugger panel's shared Conditions
 * collection. Every change ends in refresh, which rebuilds the displayed list from that
 * collection.
 */
using System.Linq;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Graphics.Debugger.Conditions;
using MahoLator.Game.Input;
using MahoTrans.Runtime;
using MahoTrans.Runtime.Types;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Graphics.Debugger;

public partial class ConditionsSubPanel : CompositeDrawable
{
    /// <summary>
    /// Owns the shared Conditions collection and the hide and run actions. It is injected after
    /// construction, so the constructor may only use it inside lambdas that run on click.
    /// </summary>
    [Resolved]
    private DebuggerPanel debuggerPanel { get; set; } = null!;

    /// <summary>
    /// Supplies the loaded classes that populate the dropdowns. It is only available from load
    /// onwards, which is why the add forms are built there and not in the constructor.
    /// </summary>
    [Resolved]
    private JvmWrapper jvm { get; set; } = null!;

    /// <summary>
    /// Right-hand area for the add forms; the constructor creates it empty and load fills it.
    /// </summary>
    private readonly FillFlowContainer conditionAddList;
    /// <summary>
    /// Shows one ConditionEntry per condition; refresh replaces its whole content and nothing
    /// updates it piece by piece.
    /// </summary>
    private readonly FillFlowContainer<ConditionEntry> list;

    /// <summary>
    /// Kept as fields so that the add buttons' lambdas can read each dropdown's selection at the
    /// moment of the click.
    /// </summary>
    private BelleDropdown<JavaClass> classDropdown = null!;
    private BelleDropdown<NameDescriptor> nameDropdown = null!;
    private BelleDropdown<Method> methodDropdown = null!;

    public ConditionsSubPanel()
    {
        RelativeSizeAxes = Axes.Both;

        InternalChildren = new Drawable[]
        {
            new BelleCompactSection
            {
                // The left padding of 215 equals the width of the left column, so this section,
                // though sized relative to the whole panel, only fills the space to the right of
                // that column.
                Text = "Add condition",
                RelativeSizeAxes = Axes.Both,
                Padding = new MarginPadding { Left = 215 },
                Child = new MLScrollContainer(Direction.Vertical)
                {
                    RelativeSizeAxes = Axes.Both,
                    Child = conditionAddList = new FillFlowContainer
                    {
                        RelativeSizeAxes = Axes.X,
                        AutoSizeAxes = Axes.Y,
                        Spacing = new Vector2(5f)
                    }
                }
            },
            new Container
            {
                RelativeSizeAxes = Axes.Y,
                Width = 215,
                Child = new Container
                {
                    RelativeSizeAxes = Axes.Both,
                    Children = new Drawable[]
                    {
                        new BelleCompactSection
                        {
                            // The top padding of 60 matches the 60-high debugger button section
                            // stacked in the same container, so the list starts just below the
                            // buttons instead of under them.
                            Text = "All conditions",
                            Padding = new MarginPadding { Top = 60 },
                            Child = new MLScrollContainer(Direction.Vertical)
                            {
                                RelativeSizeAxes = Axes.Both,
                                Child = list = new FillFlowContainer<ConditionEntry>
                                {
                                    RelativeSizeAxes = Axes.X,
                                    AutoSizeAxes = Axes.Y,
                                    Direction = FillDirection.Vertical
                                }
                            }
                        },
                        new BelleCompactSection
                        {
                            RelativeSizeAxes = Axes.X,
                            Height = 60,
                            Text = "Debugger",
                            Child = new DebuggerControlsFillFlow
                            {
                                Children = new Drawable[]
                                {
                                    new DebuggerActionButton(RunnerAction.ResumeJvm, "Back to debugger")
                                    {
                                        // These actions are lambdas, so debuggerPanel is only
                                        // dereferenced when a button is clicked, after injection
                                        // has set it.
                                        Icon = FontAwesome.Solid.ChevronCircleLeft,
                                        Action = () => debuggerPanel.HideConditions()
                                    },
                                    new DebuggerActionButton(RunnerAction.ContinueUntil)
                                    {
                                        Icon = FontAwesome.Solid.PlayCircle,
                                        Action = () => debuggerPanel.RunWithConditions()
                                    },
                                    new DebuggerActionButton(default(RunnerAction), "Remove all conditions")
                                    {
                                        Icon = FontAwesome.Solid.TrashAlt,
                                        Action = () =>
                                        {
                                            // Without this refresh, the removed conditions would
                                            // still be shown in the list.
                                            debuggerPanel.Conditions.Clear();
                                            refresh();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        };
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        // The class form takes an array copy of the loaded classes when load runs, while the other
        // two forms are given LINQ queries over them. The signature form lists each method
        // descriptor once through Distinct, and that list includes the descriptors of native
        // methods.
        conditionAddList.Children = new Drawable[]
        {
            new BelleLabelWrapper
            {
                // Offers every non-native method of every loaded class; only this form filters out
                // native methods.
                Label = "Run until method entered",
                Child = new FillFlowContainer
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Direction = FillDirection.Vertical,
                    Spacing = new Vector2(2),
                    Padding = new MarginPadding { Horizontal = 5 },
                    Children = new Drawable[]
                    {
                        methodDropdown = new BelleDropdown<Method>
                        {
                            RelativeSizeAxes = Axes.X,
                            ExactMatchSearch = true,
                            Items = jvm.Jvm.LoadedClasses
                                .SelectMany(static x => x.Methods.Values)
                                .Where(static x => !x.IsNative)
                        },
                        new BelleButton
                        {
                            RelativeSizeAxes = Axes.X,
                            Height = 40,
                            Text = "Add condition",
                            Action = () => add(new MethodCondition(methodDropdown.Current.Value))
                        }
                    }
                }
            },
            new BelleLabelWrapper
            {
                Label = "Run until method with same signature entered",
                Child = new FillFlowContainer
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Direction = FillDirection.Vertical,
                    Spacing = new Vector2(2),
                    Padding = new MarginPadding { Horizontal = 5 },
                    Children = new Drawable[]
                    {
                        nameDropdown = new BelleDropdown<NameDescriptor>
                        {
                            RelativeSizeAxes = Axes.X,
                            ExactMatchSearch = true,
                            Items = jvm.Jvm.LoadedClasses
                                .SelectMany(static x => x.Methods.Values)
                                .Select(static x => x.Descriptor)
                                .Distinct()
                        },
                        new BelleButton
                        {
                            RelativeSizeAxes = Axes.X,
                            Height = 40,
                            Text = "Add condition",
                            Action = () => add(new VirtualCondition(nameDropdown.Current.Value))
                        }
                    }
                }
            },
            new BelleLabelWrapper
            {
                Label = "Run until any method in class entered",
                Child = new FillFlowContainer
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Direction = FillDirection.Vertical,
                    Spacing = new Vector2(2),
                    Padding = new MarginPadding { Horizontal = 5 },
                    Children = new Drawable[]
                    {
                        classDropdown = new BelleDropdown<JavaClass>
                        {
                            RelativeSizeAxes = Axes.X,
                            ExactMatchSearch = true,
                            Items = jvm.Jvm.LoadedClasses.ToArray()
                        },
                        new BelleButton
                        {
                            RelativeSizeAxes = Axes.X,
                            Height = 40,
                            Text = "Add condition",
                            Action = () => add(new ClassCondition(classDropdown.Current.Value))
                        }
                    }
                }
            },
        };

        // Fills the list from whatever the shared collection already holds, since the constructor
        // leaves it empty.
        refresh();
    }

    /// <summary>
    /// Appends to the shared collection, then redraws the whole list.
    /// </summary>
    private void add(IPauseCondition c)
    {
        debuggerPanel.Conditions.Add(c);
        refresh();
    }

    /// <summary>
    /// Drops every current entry and creates a new one per condition in collection order, so a
    /// collection of three conditions always yields exactly three rows.
    /// </summary>
    private void refresh()
    {
        list.Clear();

        foreach (var c in debuggerPanel.Conditions)
            list.Add(new ConditionEntry(c));
    }
}
