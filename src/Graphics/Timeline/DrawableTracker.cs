/*
 * Draws one tracker's events, keeping a drawable per event in a local list indexed like the
 * tracker's list, which the window search treats as ascending by step. Each update attaches only
 * the events around the visible step range and rebuilds the active-state bands from them. Insert,
 * remove and update callbacks patch the local list through the scheduler; a complex change marks
 * it for a full rebuild on the next update.
 */
using System.Collections.Generic;
using System.Linq;
using MahoLator.Game.EventsV2;
using osu.Framework.Allocation;
using osu.Framework.Caching;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace MahoLator.Game.Graphics.Timeline;

public partial class DrawableTracker<T> : DrawableTrackerBase where T : ITrackerEvent<T>
{
	public readonly ITracker<T> Tracker;

	public DrawableTracker(ITracker<T> tracker)
	{
		Tracker = tracker;

		Height = 30;
		RelativeSizeAxes = Axes.X;

		AddInternal(auxContainer);
		AddInternal(eventsContainer);
	}

	public override IReadOnlyTracker NonTypedTracker => Tracker;

	[Resolved]
	private DrawableTimeline timeline { get; set; } = null!;

	private readonly Container auxContainer = new()
	{
		RelativeSizeAxes = Axes.Both
	};

	private readonly Container<DrawableEvent<T>> eventsContainer = new()
	{
		RelativeSizeAxes = Axes.Both
	};
	
	private readonly List<DrawableEvent<T>> localEventsList = new();
	private readonly Cached eventsValid = new();
	private readonly Cached displayValid = new();

	protected override void Update()
	{
		base.Update();

		if (!eventsValid.IsValid)
			recreateAllEvents();

		if (localEventsList.Count == 0)
			return;

		float x1 = timeline.VisibleTimelineAreaX;
		float x2 = x1 + timeline.VisibleTimelineAreaWidth;

		// Positions left of step zero give negative steps, clamped to zero before the cast to
		// ulong.
		ulong step1 = (ulong)System.Math.Max(timeline.XToStep(x1), 0);
		ulong step2 = (ulong)System.Math.Max(timeline.XToStep(x2), 0);

		// Takes the first event at or after the left step, then one earlier so the event just
		// before the visible area is drawn too; e.g. steps 0, 10, 20 and step1 15 give i1 = 1.
		int i1 = localEventsList.FindIndex(e => e.EventModel.Step >= step1);
		if (i1 == -1)
			i1 = localEventsList.Count - 1;
		else if (i1 > 0)
			i1--;

		int i2 = calculateRightBound(i1, step2);

		// Skips redrawing when the window, the event count and the display are unchanged.
		if (i1 == lastI1 && i2 == lastI2 && lastCount == localEventsList.Count && displayValid.IsValid)
			return;

		invalidateVisible(i1, i2);
		recreateAux();
		
		lastI1 = i1;
		lastI2 = i2;
		lastCount = localEventsList.Count;
		displayValid.Validate();
	}

	private int lastI1;
	private int lastI2;
	private int lastCount;

	/// <summary>
	/// Returns the index of the first event past rightStep, or the last index if none passes it;
	/// with steps 0, 10, 20, leftBound 1 and rightStep 12 it stops at 2, increments to 3 and
	/// returns 2.
	/// </summary>
	private int calculateRightBound(int leftBound, ulong rightStep)
	{
		int result = leftBound;
		for (; result < localEventsList.Count; result++)
		{
			var e = localEventsList[result].EventModel;
			if (e.Step > rightStep)
			{
				result++;
				break;
			}
		}

		return result - 1;
	}

	private void invalidateVisible(int i1, int i2)
	{
		// Passing false detaches the drawables without disposing them, because localEventsList
		// still holds them.
		eventsContainer.Clear(false);

		for (int i = i1; i <= i2; i++)
			eventsContainer.Add(localEventsList[i]);
	}

	private void recreateAllEvents()
	{
		eventsContainer.Clear();
		foreach (var e in localEventsList)
			e.Dispose();
		localEventsList.Clear();
		localEventsList.EnsureCapacity(Tracker.Events.Count);

		foreach (var e in Tracker.Events)
			localEventsList.Add(new DrawableEvent<T>(e));

		lastI1 = 0;
		lastI2 = -1;
		// A count of -1 never matches a list size, so the next non-empty update always redraws.
		lastCount = -1;
		eventsValid.Validate();
	}

	/// <summary>
	/// Any attached event, in step order, closes an open active band; an activating event then
	/// opens one, so steps 5 (activating), 9, 12 (activating) give a band 5–9 and an open-ended
	/// band from 12.
	/// </summary>
	private void recreateAux()
	{
		auxContainer.Clear();

		ulong? stateStart = null;

		foreach (var model in eventsContainer.Select(e => e.EventModel).OrderBy(x => x.Step))
		{
			if (stateStart != null)
			{
				auxContainer.Add(new DrawableActiveState(stateStart.Value, model.Step));

				stateStart = null;
			}

			if (model.ChangesStateToActive)
				stateStart = model.Step;
		}

		if (stateStart != null)
			auxContainer.Add(new DrawableActiveState(stateStart.Value));
	}
	
	private void reload()
	{
		eventsValid.Invalidate();
	}
	
	private void onInsert(int i)
	{
		// The event is read at callback time, while the insert is applied through the scheduler:
		// queued, or run at once if already on the drawable's update thread.
		var ev = Tracker.Events[i];

		Scheduler.Add(() =>
		{
			// A pending full rebuild reads the tracker's current list, this event included.
			if (!eventsValid.IsValid)
				return;

			var drawable = new DrawableEvent<T>(ev);
			localEventsList.Insert(i, drawable);

			displayValid.Invalidate();
		}, false);
	}
	
	private void onRemove(int i)
	{
		Scheduler.Add(() =>
		{
			if (!eventsValid.IsValid)
				return;

			var drawable = localEventsList[i];
			localEventsList.RemoveAt(i);

			displayValid.Invalidate();

			SchedulerAfterChildren.AddDelayed(x => x.Dispose(), drawable, 1000);
		}, false);
	}

	private void onUpdate(int i)
	{
		Scheduler.Add(e =>
		{
			if (!eventsValid.IsValid)
				return;

			localEventsList[i].EventModel = e;
			displayValid.Invalidate();
		}, Tracker.Events[i], false);
	}

	protected override void LoadComplete()
	{
		base.LoadComplete();

		reload();

		Tracker.OnInsertedAt += onInsert;
		Tracker.OnRemovedAt += onRemove;
		Tracker.OnUpdateAt += onUpdate;
		Tracker.OnComplexChange += reload;
	}

	protected override void Dispose(bool isDisposing)
	{
		Tracker.OnInsertedAt -= onInsert;
		Tracker.OnRemovedAt -= onRemove;
		Tracker.OnUpdateAt -= onUpdate;
		Tracker.OnComplexChange -= reload;

		foreach (var e in localEventsList)
			e.Dispose();

		base.Dispose(isDisposing);
	}
}

// Non-generic version of DrawableTracker class created to make it possible to look-up in DI
// Source generator doesn't support constructed types currently
public abstract partial class DrawableTrackerBase : CompositeDrawable
{
	public abstract IReadOnlyTracker NonTypedTracker { get; }
}
