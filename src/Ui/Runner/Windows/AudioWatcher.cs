/*
 * Lists the media tracks of the BassMediaToolkit and keeps the list in step with it. After
 * loading, it adds an entry for every existing track and subscribes to the toolkit's Allocated,
 * Disposed and Reloaded events. Each later change is routed through the Scheduler, so the list is
 * only changed on the update thread. Dispose removes the three handlers again.
 */
using System.Collections.Generic;
using System.Linq;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Toolkits.Media;
using MahoLator.Game.Ui.Runner.Components;
using MahoLator.Game.Ui.Runner.Windows.WatcherComponents;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Windows;

public partial class AudioWatcher : RunnerStandaloneWindow
{
    [Resolved]
    private BassMediaToolkit media { get; set; } = null!;

    private FillFlowContainer<AudioEntry> list = null!;
    private EmptyState empty = null!;

    [BackgroundDependencyLoader]
    private void load()
    {
        Text = "Active media";

        Add(new Container
        {
            RelativeSizeAxes = Axes.Both,
            Padding = new MarginPadding { Bottom = 37 }, // 32 checkbox + 5 margin
            Child = new MLScrollContainer(Direction.Vertical)
            {
                RelativeSizeAxes = Axes.Both,
                Child = list = new FillFlowContainer<AudioEntry>
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Direction = FillDirection.Vertical,
                    Spacing = new Vector2(5),
                }
            }
        });
        Add(new Container
        {
            RelativeSizeAxes = Axes.X,
            Height = BelleCheckBox.HEIGHT,
            Anchor = Anchor.BottomCentre,
            Origin = Anchor.BottomCentre,
            Child = new BelleCheckBox
            {
                RelativeSizeAxes = Axes.X,
                Text = "Show non-playing audio",
                Alpha = 0
            }
        });
        // Update shows this notice only while the list has no entries.
        Add(empty = new EmptyState("No active media", "As soon as MIDlet starts playing audio/video, it will appear here."));
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();
        // Holding the toolkit lock while copying the existing tracks and subscribing makes the two
        // one step for any code that also locks the toolkit, including the handlers below.
        lock (media)
        {
            foreach (var pair in media.Tracks)
            {
                onAdd(pair.Key, pair.Value);
            }
            media.Allocated += onAdd;
            media.Disposed += onRemove;
            media.Reloaded += reloaded;
        }
    }

    private void reloaded()
    {
        lock (media)
        {
            // A reload replaces the whole list with the tracks current at the reload; like the
            // other events it is deferred, after the adds and removes scheduled before it.
            var tracks = media.Tracks.ToArray();
            // Passing false lets the action run at once when already on the update thread;
            // otherwise it waits for the next update.
            Scheduler.Add(() =>
            {
                list.Clear();
                foreach (var pair in tracks)
                {
                    list.Add(new AudioEntry(pair.Key, pair.Value));
                }
            }, false);
        }
    }

    private void onAdd(int id, MediaModel model)
    {
        lock (media)
            Scheduler.Add(() => list.Add(new AudioEntry(id, model)), false);
    }

    private void onRemove(int id, MediaModel model)
    {
        // The entry is found by its model and removed with disposal.
        lock (media)
            Scheduler.Add(() => list.Remove(list.First(x => x.Model == model), true), false);
    }

    protected override void Update()
    {
        empty.Alpha = list.Count > 0 ? 0 : 1;
        base.Update();
    }

    protected override void Dispose(bool isDisposing)
    {
        // Unsubscribing keeps the toolkit from calling into this window after it is disposed.
        media.Allocated -= onAdd;
        media.Disposed -= onRemove;
        media.Reloaded -= reloaded;
        base.Dispose(isDisposing);
    }
}
