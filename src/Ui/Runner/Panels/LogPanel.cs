/*
 * Shows the logger's entries as a scrolling list, filtered by three checkboxes for messages,
 * events and exceptions plus one toggle per event category. New entries come in through the
 * logger's OnNewEntry event and are scheduled onto the update thread, where one drawable is built
 * and appended. Changing any filter instead rebuilds the whole list from logger.List. Both paths
 * build drawables through createLogEntry, which returns null for filtered-out entries, and both
 * hold lockObj around flow while logger.List is locked whenever it is read or cleared.
 */
using System.Linq;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Graphics.Debugger;
using MahoLator.Game.Toolkits.Loggers;
using MahoLator.Game.Ui.Runner.Components;
using MahoLator.Game.Ui.Runner.Panels.Log;
using MahoTrans;
using MahoTrans.Abstractions;
using MahoTrans.Runtime.Exceptions;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Panels;

public partial class LogPanel : RunnerPanel
{
    /// <summary>
    /// Resolved by dependency injection, so it is first usable in load rather than in the
    /// constructor, which is why the event subscription happens there.
    /// </summary>
    [Resolved]
    private MLLogger logger { get; set; } = null!;

    /// <summary>
    /// Holds one drawable per entry that passed the filters; it is only changed while lockObj is
    /// held.
    /// </summary>
    private readonly FillFlowContainer flow;
    /// <summary>
    /// Serialises appends from OnNewEntry, full rebuilds and the clear button so they never change
    /// flow at the same time.
    /// </summary>
    private readonly object lockObj = new();
    /// <summary>
    /// Top-level switches, all on by default; when one is false, createLogEntry drops every entry
    /// of that type before any drawable is built.
    /// </summary>
    private readonly BindableBool printEvents = new(true);
    private readonly BindableBool printMessages = new(true);
    private readonly BindableBool printExceptions = new(true);

    /// <summary>
    /// Cached in the dependency container so descendant drawables can resolve the same per-category
    /// toggles that createLogEntry reads for Debug entries.
    /// </summary>
    [Cached]
    private readonly Dictionary<EventCategory, BindableBool> eventFilters;

    public override float HorizontalWeight => 1;

    public LogPanel()
    {
        // Adds a toggle for every EventCategory value, so the indexer in createLogEntry finds a
        // key for every category; only Profiler starts switched off.
        eventFilters = Enum.GetValues<EventCategory>().ToDictionary(x => x, _ => new BindableBool(true));
        eventFilters[EventCategory.Profiler].Value = false;

        // The log area takes all remaining height, above a 30-unit row for the clear button and a
        // 126-unit row for the filter checkboxes.
        AddInternal(new GridContainer
        {
            RelativeSizeAxes = Axes.Both,
            RowDimensions =
            [
                new(GridSizeMode.Distributed, 0, maxSize: float.MaxValue),
                new(GridSizeMode.Absolute, 30, maxSize: float.MaxValue),
                new(GridSizeMode.Absolute, 126, maxSize: float.MaxValue)
            ],
            Content = new[]
            {
                new Drawable[]
                {
                    new BelleCompactSection
                    {
                        Text = "Log",
                        Child = new MLScrollContainer(Direction.Vertical)
                        {
                            RelativeSizeAxes = Axes.Both,
                            Child = flow = new()
                            {
                                Direction = FillDirection.Vertical,
                                RelativeSizeAxes = Axes.X,
                                AutoSizeAxes = Axes.Y,
                                Spacing = new(5f)
                            }
                        }
                    }
                },
                new Drawable[]
                {
                    new BelleButton
                    {
                        RelativeSizeAxes = Axes.Both,
                        Text = "Clear all messages",
                        Action = () =>
                        {
                            // Takes lockObj and then logger, the same nesting that
                            // fillExistingEntries uses.
                            lock (lockObj)
                            {
                                flow.Clear();
                                // Clearing the logger's own list as well means a later filter
                                // change, which rebuilds from logger.List, does not bring the
                                // cleared entries back.
                                lock (logger)
                                    logger.List.Clear();
                            }
                        }
                    }
                },
                new Drawable[]
                {
                    new BelleCompactSection
                    {
                        Text = "Log filters",
                        Child = new FillFlowContainer
                        {
                            Padding = new MarginPadding { Horizontal = 5 },
                            RelativeSizeAxes = Axes.Both,
                            Children =
                            [
                                new Container
                                {
                                    // The Events checkbox and the FilterButton share one row, each
                                    // half the width.
                                    RelativeSizeAxes = Axes.X,
                                    Height = BelleCheckBox.HEIGHT,
                                    Children =
                                    [
                                        new BelleCheckBox
                                        {
                                            RelativeSizeAxes = Axes.X,
                                            Width = 0.5f,
                                            Text = "Events",
                                            Current = printEvents
                                        },
                                        new Container
                                        {
                                            RelativeSizeAxes = Axes.Both,
                                            Width = 0.5f,
                                            Anchor = Anchor.TopRight,
                                            Origin = Anchor.TopRight,
                                            Padding = new MarginPadding { Left = 5 },
                                            Child = new FilterButton()
                                        }
                                    ]
                                },
                                new BelleCheckBox
                                {
                                    RelativeSizeAxes = Axes.X,
                                    Text = "Exceptions",
                                    Current = printExceptions
                                },
                                new BelleCheckBox
                                {
                                    RelativeSizeAxes = Axes.X,
                                    Text = "Messages",
                                    Current = printMessages
                                }
                            ]
                        }
                    }
                }
            }
        });
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        // Entries logged from now on arrive through OnNewEntry, while fillExistingEntries draws
        // the ones already in logger.List.
        logger.OnNewEntry += OnNewEntry;
        fillExistingEntries();

        lock (lockObj)
        {
            // A filter change triggers a full rebuild rather than hiding drawables, because
            // entries that were filtered out never had drawables built for them.
            printEvents.ValueChanged += _ => fillExistingEntries();
            printMessages.ValueChanged += _ => fillExistingEntries();
            printExceptions.ValueChanged += _ => fillExistingEntries();

            // Each category toggle triggers the same rebuild, so switching one category on brings
            // back that category's older entries.
            foreach (var v in eventFilters)
                v.Value.ValueChanged += _ => fillExistingEntries();
        }
    }

    protected override void Dispose(bool isDisposing)
    {
        // Unsubscribes so the logger stops calling OnNewEntry, and so stops scheduling work, on a
        // panel that is being disposed.
        logger.OnNewEntry -= OnNewEntry;
        base.Dispose(isDisposing);
    }

    /// <summary>
    /// Called on the JVM thread; the drawable is built and added on the update thread.
    /// </summary>
    private void OnNewEntry(LogEntry entry) => Schedule(() =>
    {
        lock (lockObj)
        {
            // Runs on the update thread, so flow is changed only from there; a null result means
            // the entry is filtered out and adds nothing.
            var drawable = createLogEntry(entry);
            if (drawable != null)
                flow.Add(drawable);
        }
    });

    /// <summary>
    /// Throws away every drawable and rebuilds from the logger's full history under the current
    /// filter settings.
    /// </summary>
    private void fillExistingEntries()
    {
        lock (lockObj)
        {
            flow.Clear();

            // The logger is locked while its list is enumerated, which matches the lock the clear
            // button takes before clearing it.
            lock (logger)
            {
                foreach (var entry in logger.List)
                {
                    var drawable = createLogEntry(entry);
                    if (drawable != null)
                        flow.Add(drawable);
                }
            }
        }
    }

    /// <summary>
    /// Returns a drawable for the entry, or null when the entry's type is switched off, its event
    /// category is filtered out, or its type is not handled.
    /// </summary>
    private Drawable? createLogEntry(LogEntry e)
    {
        var icon = e.GetIcon();

        switch (e.Type)
        {
            case LogEntryType.Print:
                if (!printMessages.Value)
                    return null;

                return new DrawableTextLogLine(icon, e.StringData);

            case LogEntryType.Debug:
                if (!printEvents.Value)
                    return null;

                // A Debug entry is shown only when both printEvents and its own category toggle
                // are on, so with default settings a Profiler event stays hidden even while Events
                // is checked.
                if (eventFilters[e.DebugCategory].Value)
                    return new DrawableTextLogLine(icon, e.StringData);

                return null;

            case LogEntryType.Exception:
                if (!printExceptions.Value)
                    return null;

                // Exception entries carry the Java throwable in Data; the cast relies on that.
                var th = (java.lang.Throwable)e.Data!;
                // A caught exception gets a single line with its class name and object index; only
                // a thrown one gets the expanded block built below.
                if (!e.ExceptionThrow)
                    return new DrawableTextLogLine(icon, $@"Exception caught: {th.JavaClass.Name}, object {th.This.Index}");

                var flowElement = new FillFlowContainer
                {
                    RelativeSizeAxes = Axes.X, AutoSizeAxes = Axes.Y,
                    Children =
                    [
                        new SpriteText { Text = "Exception thrown: " + th.JavaClass.Name },
                        new ExceptionObjectLink(th)
                    ]
                };

                // The message line is added only when the throwable has a CLR-side message.
                if (th.MessageClr != null)
                    flowElement.Add(new TextFlowContainer { RelativeSizeAxes = Axes.X, AutoSizeAxes = Axes.Y, Text = th.MessageClr! });

                // When the exception comes from an external source, every frame is listed;
                // otherwise only JavaStackFrame frames are shown.
                foreach (var f in th.StackTrace)
                {
                    if (th.Source == ThrowSource.External || f is JavaStackFrame)
                        flowElement.Add(Print(f));
                }

                return new DrawableLogLine(icon)
                {
                    Child = flowElement
                };

            default:
                return null;
        }
    }

    /// <summary>
    /// Builds one stack-frame row, with the frame's icon on the left and its text indented 20 units
    /// so it clears the 14-unit icon; public and static so other views can draw frames the same
    /// way.
    /// </summary>
    public static Container Print(IMTStackFrame f)
    {
        return new Container
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Children =
            [
                new SpriteIcon
                {
                    Icon = DrawableMethod.GetIconFor(f),
                    Size = new Vector2(14),
                    Y = 3
                },
                new TextFlowContainer
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Text = f.ToString(),
                    Padding = new MarginPadding { Left = 20 }
                }
            ]
        };
    }
}
