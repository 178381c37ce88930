using System.Data;
using javax.microedition.ams;
using javax.microedition.ams.events;
using javax.microedition.lcdui;
using MahoLator.Game.EventsV2.Trackers;
using MahoLator.Game.Models;
using MahoLator.Game.Toolkits.Display;
using MahoTrans.Runtime;
using osu.Framework.Bindables;

namespace MahoLator.Game.EventsV2;

/// <summary>
/// Records input from any thread into per-kind trackers stamped with NextStep, then replays them on
/// the JVM thread when the emulated step matches; every public entry point and the tick handler
/// take the same lock.
/// </summary>
public class EventRouterV2 : IDisposable
{
    public readonly Bindable<bool> MIDletActive = new(true);

    /// <summary>
    /// Tick number for next event.
    /// </summary>
    public ulong NextStep { get; set; } = 1;

    /// <summary>
    /// A list of key codes that were registered.
    /// </summary>
    public readonly BindableList<int> RegisteredKeyTrackers = new();

    /// <summary>
    /// Minimum delay between touch 'step' and 'drag' event.
    /// </summary>
    /// <seealso cref="Touch"/>
    public ulong MinTouchDragDelay = 10;

    public readonly CallbackQueue CallbackQueue = new();

    public EventRouterV2(RuntimeMIDletInfo midlet)
    {
        this.midlet = midlet;
    }

    /// <summary>
    /// Stays null until SetJvm is called; tick dispatch, snapshot sync and choice or text dispatch
    /// all dereference it.
    /// </summary>
    private JvmState jvm = null!;
    private DisplayManager? display;
    private readonly RuntimeMIDletInfo midlet;

    /// <summary>
    /// Subscribes to BetweenBunches; calling this twice on the same state would dispatch every
    /// event twice per tick.
    /// </summary>
    public void SetJvm(JvmState jvm)
    {
        this.jvm = jvm;

        // Run custom stuff before each tick
        jvm.BetweenBunches += onJvmTick;
    }

    public void SetDisplay(DisplayManager displayManager)
    {
        display = displayManager;
    }

    /// <summary>
    /// Clear all events accumulated during app execution.
    /// </summary>
    public void Reset()
    {
        // Guards against a tick handler iterating keyStatesArr or the command list while they are
        // being replaced.
        lock (this) // idk why i used `lock` keyword here
        {
            keyStatesArr = [];
            keyStatesDict.Clear();
            RegisteredKeyTrackers.Clear();

            // Pointers are unspecified at this point, reset them
            commandTracker.NextEvent = 0;
            commandTracker.Events.Clear();
            // Key trackers are gone by now, so only the never-active fixed trackers are left.
            foreach (var tracker in GetAllTrackers())
                tracker.ClearAllEvents();
        }
    }

    public void Dispose()
    {
        // Null check covers disposal before SetJvm, since the field is only null-forgiven, not
        // initialised.
        if (jvm != null)
            jvm.BetweenBunches -= onJvmTick;
    }

    /// <summary>
    /// Written first in TakeSnapshot and compared exactly in LoadSnapshot; any change to the layout
    /// must bump it or old files will misparse.
    /// </summary>
    public const int TIMELINE_FILE_VERSION = 5;

    #region Trackers

    /// <summary>
    /// Dictionary of single tracker, used for quick access and existence validation.
    /// </summary>
    private readonly Dictionary<int, KeyTracker> keyStatesDict = new();

    /// <summary>
    /// Array of trackers, used when checking events.
    /// </summary>
    private KeyTracker[] keyStatesArr = [];

    public KeyTracker GetKeyTrackerOrCreate(int keyCode)
    {
        if (keyStatesDict.TryGetValue(keyCode, out var dctTracker))
            return dctTracker;

        var tracker = new KeyTracker(keyCode);
        keyStatesDict.Add(keyCode, tracker);
        // The array is rebuilt on every new key so dispatch iterates in ascending key code order
        // without allocating each tick.
        keyStatesArr = keyStatesDict.Values.OrderBy(x => x.KeyCode).ToArray();
        RegisteredKeyTrackers.Add(keyCode);
        return tracker;
    }

    public KeyTracker? GetKeyTrackerOrDefault(int keyCode)
    {
        if (keyStatesDict.TryGetValue(keyCode, out var tracker))
            return tracker;
        return null;
    }

    /// <summary>
    /// Deletes all created key trackers.
    /// </summary>
    private void deleteKeyTrackers()
    {
        keyStatesDict.Clear();
        keyStatesArr = [];
        RegisteredKeyTrackers.Clear();
    }

    private readonly TouchTracker touchTracker = new();

    public ITracker<TouchEvent> TouchTracker => touchTracker;

    /// <summary>
    /// Mark a touch event to-be-triggered on next game tick.
    /// </summary>
    /// <param name="x">X position of cursor in pixels.</param>
    /// <param name="y">Y position of cursor in pixels.</param>
    /// <param name="state">Action performed on touch panel at that moment.</param>
    public void Touch(int x, int y, TouchState state)
    {
        lock (this)
        {
            var nextStep = NextStep;

            // With no history, or the pointer still at the start, the first event is always forced
            // to Pressed regardless of the given state, so a stream never begins with a drag or
            // release.
            if (touchTracker.Events.Count == 0 || touchTracker.NextEvent == 0)
            {
                touchTracker.Schedule(new TouchEvent(x, y, TouchState.Pressed, nextStep), 0);
                return;
            }

            if (touchTracker.PointerAtEnd)
            {
                if (state == TouchState.Moved)
                {
                    var prev = touchTracker.Events[^1];
                    var prevStep = prev.Step;

                    // Drags are spaced at least MinTouchDragDelay steps apart: with the previous
                    // event at step 100 and delay 10, a move requested at step 103 is pushed to
                    // step 110.
                    nextStep = Math.Max(nextStep, prevStep + MinTouchDragDelay);
                }

                touchTracker.Schedule(new TouchEvent(x, y, state, nextStep), touchTracker.Events.Count);
                return;
            }

            // From here the pointer sits inside recorded history, so new input overwrites the
            // future rather than appending to it.
            var current = touchTracker.Events[touchTracker.NextEvent - 1];

            // Schedule replaces next event, if it's closer than X miliseconds
            if (touchTracker.Events[touchTracker.NextEvent].Step - nextStep <= MinTouchDragDelay)
                touchTracker.DropChainFrom(touchTracker.NextEvent);

            if (state != TouchState.Moved)
            {
                touchTracker.Schedule(new TouchEvent(x, y, state, nextStep), touchTracker.NextEvent);
                return;
            }

            // Same spacing rule as when appending, but measured from the last dispatched event.
            nextStep = Math.Max(nextStep, current.Step + MinTouchDragDelay);

            touchTracker.Schedule(new TouchEvent(x, y, state, nextStep), touchTracker.NextEvent);
        }
    }

    /// <summary>
    /// Try dispatch all touch events until now.
    /// </summary>
    private void checkAndDispatchTouches(ulong step)
    {
        while (!touchTracker.PointerAtEnd)
        {
            var ev = touchTracker.GetNext();
            // Events before the current step are skipped without dispatch, which happens after a
            // snapshot load or when ticks jump past a step.
            if (ev.Step < step)
            {
                // Outdated
                touchTracker.NextEvent++;
                continue;
            }

            // Events are ordered by step, so the first future event ends the scan for this tick.
            if (ev.Step > step)
            {
                // Don't try to find another valid one
                break;
            }

            switch (ev.State)
            {
                case TouchState.Pressed:
                    dispatchTouchEvent<CanvasPointerDownEvent>(ev.X, ev.Y);
                    break;
                case TouchState.Moved:
                    dispatchTouchEvent<CanvasPointerDragEvent>(ev.X, ev.Y);
                    break;
                case TouchState.Released:
                    dispatchTouchEvent<CanvasPointerUpEvent>(ev.X, ev.Y);
                    break;
            }
            touchTracker.NextEvent++;
        }
    }

    /// <summary>
    /// Create an event object and put it into the queue to be dispatched.
    /// </summary>
    /// <typeparam name="T">Event type.</typeparam>
    /// <param name="tx">X position at the panel.</param>
    /// <param name="ty">Y position at the panel.</param>
    private void dispatchTouchEvent<T>(int tx, int ty) where T : CanvasPointerEvent, new()
    {
        // Touches arriving with no current screen, or a screen type that does not take pointer
        // input, are consumed and dropped, not retried.
        var current = display!.Current;
        if (current == null)
            return;

        var currentModel = display.Screens[current.Value];
        if (!DisplayManager.NeedsTouchEvents(currentModel.Type))
            return;

        var target = currentModel.JavaModel;
        jvm.EventQueue.Enqueue<T>(x => x.Init(target, tx, ty));
    }

    private readonly LcduiCommandTracker commandTracker = new();

    public ITracker<LcduiCommandEvent> CommandTracker => commandTracker;

    public void LcduiCommand(Reference displayable, Reference cmd)
    {
        lock (this)
        {
            commandTracker.Schedule(new LcduiCommandEvent(displayable, cmd, NextStep));
        }
    }

    private void checkAndDispatchCommands(ulong step)
    {
        while (!commandTracker.PointerAtEnd)
        {
            var ev = commandTracker.GetNext();
            if (ev.Step < step)
            {
                // Outdated
                commandTracker.NextEvent++;
                continue;
            }

            if (ev.Step > step)
            {
                // Don't try to find another valid one
                break;
            }

            jvm.EventQueue.Enqueue<CommandEvent>(x =>
            {
                x.Target = ev.Displayable;
                x.Command = ev.Command;
            });

            commandTracker.NextEvent++;
        }
    }

    private readonly ChoiceSingleSelectTracker singleSelectTracker = new();
    private readonly ChoiceMultipleSelectTracker multipleSelectTracker = new();

    public ITracker<ChoiceSingleSelectEvent> SingleSelectTracker => singleSelectTracker;

    public ITracker<ChoiceMultipleSelectEvent> MultipleSelectTracker => multipleSelectTracker;

    public void ChoiceSingleSelect(Reference choice, int itemIndex)
    {
        lock (this)
        {
            singleSelectTracker.Schedule(new ChoiceSingleSelectEvent(choice, itemIndex, NextStep));
        }
    }

    public void ChoiceMultipleSelect(Reference choice, bool[] itemIndexes)
    {
        lock (this)
        {
            multipleSelectTracker.Schedule(new ChoiceMultipleSelectEvent(choice, itemIndexes, NextStep));
        }
    }

    /// <summary>
    /// Try dispatch all 'changed event' event between last known and current step.
    /// </summary>
    private void checkAndDispatchChoiceEvents(ulong step)
    {
        while (!singleSelectTracker.PointerAtEnd)
        {
            var ev = singleSelectTracker.GetNext();
            if (ev.Step < step)
            {
                // Outdated
                singleSelectTracker.NextEvent++;
                continue;
            }

            if (ev.Step > step)
            {
                // Don't try to find another valid one
                break;
            }

            var ch = (INativeChoice)jvm.ResolveObject(ev.Choice);

            ch.SelectedIndex = ev.ItemIndex;
            ch.ReportChange();

            singleSelectTracker.NextEvent++;
        }
        while (!multipleSelectTracker.PointerAtEnd)
        {
            var ev = multipleSelectTracker.GetNext();
            if (ev.Step < step)
            {
                // Outdated
                multipleSelectTracker.NextEvent++;
                continue;
            }

            if (ev.Step > step)
            {
                // Don't try to find another valid one
                break;
            }

            var ch = (INativeChoice)jvm.ResolveObject(ev.Choice);

            // The choice may have gained or lost items since recording; the recorded flags are
            // cut to the item count and any extra items are padded as unselected. With 5 items
            // and 3 recorded flags, 2 false entries are appended.
            if (ch.ItemsCount <= ev.Selection.Length)
            {
                ch.SelectedIndexes.Clear();
                ch.SelectedIndexes.AddRange(ev.Selection[..ch.ItemsCount]);
            }
            else
            {
                // This is the count of items beyond the recorded selection, not the previous
                // count.
                var extraItemsCount = ch.ItemsCount - ev.Selection.Length;
                ch.SelectedIndexes.Clear();
                ch.SelectedIndexes.AddRange(ev.Selection);
                for (var i = 0; i < extraItemsCount; i++)
                    ch.SelectedIndexes.Add(false);
            }

            ch.ReportChange();

            multipleSelectTracker.NextEvent++;
        }
    }

    private readonly TextChangeTracker textChangeEventTracker = new();

    public ITracker<TextChangeEvent> TextChangeEventTracker => textChangeEventTracker;

    public void TextChange(Reference textBox, string text)
    {
        lock (this)
        {
            textChangeEventTracker.Schedule(new TextChangeEvent(textBox, text, NextStep));
        }
    }

    /// <summary>
    /// Try dispatch all 'changed event' event between last known and current step.
    /// </summary>
    private void checkAndDispatchText(ulong step)
    {
        while (!textChangeEventTracker.PointerAtEnd)
        {
            var ev = textChangeEventTracker.GetNext();
            if (ev.Step < step)
            {
                // Outdated
                textChangeEventTracker.NextEvent++;
                continue;
            }

            if (ev.Step > step)
            {
                // Don't try to find another valid one
                break;
            }

            var textBox = (HasText)jvm.ResolveObject(ev.TextBox);
            var text = ev.Text;
            // Recorded text longer than the field's current MaxSize is cut to fit, e.g. 12
            // characters into a size-8 box keeps the first 8.
            if (text.Length > textBox.MaxSize)
                text = text[..textBox.MaxSize];

            textBox.Text = text;

            textChangeEventTracker.NextEvent++;
        }
    }

    private readonly MIDletStateTracker midletStateTracker = new();

    public ITracker<MIDletStateEvent> MIDletStateTracker => midletStateTracker;

    public void ChangeMIDletState(MIDletStateChange state)
    {
        lock (this)
        {
            // Pause and Resume only record when they flip MIDletActive, so repeated requests leave
            // no duplicate events; Destroy always records.
            switch (state)
            {
                default:
                    return;

                case MIDletStateChange.Pause:
                    if (!MIDletActive.Value)
                        return;
                    MIDletActive.Value = false;
                    midletStateTracker.Schedule(new MIDletStateEvent(MIDletStateChange.Pause, NextStep));
                    break;
                case MIDletStateChange.Resume:
                    if (MIDletActive.Value)
                        return;
                    MIDletActive.Value = true;
                    midletStateTracker.Schedule(new MIDletStateEvent(MIDletStateChange.Resume, NextStep));
                    break;
                case MIDletStateChange.Destroy:
                    midletStateTracker.Schedule(new MIDletStateEvent(MIDletStateChange.Destroy, NextStep));
                    break;
            }
        }
    }

    private void checkAndDispatchMIDletState(ulong step)
    {
        while (!midletStateTracker.PointerAtEnd)
        {
            var ev = midletStateTracker.GetNext();
            if (ev.Step < step)
            {
                // Outdated
                midletStateTracker.NextEvent++;
                continue;
            }

            if (ev.Step > step)
            {
                // Don't try to find another valid one
                break;
            }

            switch (ev.StateChange)
            {
                case MIDletStateChange.Pause:
                    LifecycleUtils.PauseMidlet();
                    break;
                case MIDletStateChange.Resume:
                    LifecycleUtils.ResumeMidlet();
                    break;
                case MIDletStateChange.Destroy:
                    LifecycleUtils.DestroyMidlet();
                    break;
            }
            midletStateTracker.NextEvent++;
        }
    }

    private readonly ResizeTracker resizeTracker = new();

    public ITracker<ResizeEvent> ResizeTracker => resizeTracker;

    public void ResizeDisplay(int width, int height)
    {
        lock (this)
        {
            resizeTracker.Schedule(new ResizeEvent(width, height, NextStep));
        }
    }

    private void checkAndDispatchResize(ulong step)
    {
        while (!resizeTracker.PointerAtEnd)
        {
            var ev = resizeTracker.GetNext();
            if (ev.Step < step)
            {
                // Outdated
                resizeTracker.NextEvent++;
                continue;
            }

            if (ev.Step > step)
            {
                // Don't try to find another valid one
                break;
            }

            display!.ApplyDisplayResize(ev.Width, ev.Height);
            resizeTracker.NextEvent++;
        }
    }

    #endregion Trackers

    /// <summary>
    /// Mark a key state change to-be-triggered on next tick.
    /// </summary>
    /// <param name="keyCode">Java unicode of that key.</param>
    public void KeyPress(int keyCode)
    {
        processKeyStateChange(keyCode, true);
    }

    /// <summary>
    /// Mark a key state change to-be-triggered on next tick.
    /// </summary>
    /// <param name="keyCode">Java unicode of that key.</param>
    public void KeyRelease(int keyCode)
    {
        processKeyStateChange(keyCode, false);
    }

    private void processKeyStateChange(int keyCode, bool pressed)
    {
        lock (this)
        {
            var target = GetKeyTrackerOrCreate(keyCode);
            // KeyPressLevel counts overlapping presses of one key code from several sources, so
            // only the first press and last release produce events.
            if (target.KeyPressLevel < 0)
                throw new ConstraintException("KeyPressLevel must be non-negative before state change");

            // State changes only on first press and on last release
            var stateChanged = pressed ? target.KeyPressLevel == 0 : target.KeyPressLevel == 1;

            target.KeyPressLevel += pressed ? 1 : -1;
            if (target.KeyPressLevel < 0)
                throw new ConstraintException("KeyPressLevel must be non-negative after state change");

            if (!stateChanged)
                return;

            target.Schedule(new KeyEvent(
                pressed: pressed,
                step: NextStep
            ));
        }
    }

    /// <summary>
    /// Try dispatch all key events until now.
    /// </summary>
    private void checkAndDispatchKeys(ulong step)
    {
        // Preserve previously known state of a key
        foreach (var tracker in keyStatesArr)
        {
            if (tracker.PointerAtEnd)
                continue; // Nothing we can do

            // Taken from the last dispatched event so a duplicate state, e.g. two presses with no
            // release between, can be removed instead of dispatched.
            var lastState = tracker.NextEvent != 0 && tracker.Events[tracker.NextEvent - 1].State;

            while (!tracker.PointerAtEnd)
            {
                var ev = tracker.GetNext();

                if (ev.Step < step)
                {
                    // Outdated
                    tracker.NextEvent++;
                    continue;
                }

                if (ev.Step > step)
                {
                    // Don't try to find another valid one
                    break;
                }

                if (lastState == ev.State)
                {
                    // The duplicate is deleted from the timeline; the pointer stays put because
                    // the next event has shifted into its slot.
                    tracker.DropNextEvent();
                    continue;
                }

                if (ev.State)
                    dispatchKeyEvent<CanvasKeyboardDownEvent>(tracker.KeyCode);
                else
                    dispatchKeyEvent<CanvasKeyboardUpEvent>(tracker.KeyCode);

                tracker.NextEvent++;

                lastState = ev.State;
            }
        }
    }

    /// <summary>
    /// Create an event object and put it into the queue to be dispatched.
    /// </summary>
    /// <typeparam name="T">Event type.</typeparam>
    /// <param name="keyCode">Java unicode of that key.</param>
    private void dispatchKeyEvent<T>(int keyCode) where T : CanvasKeyboardEvent, new()
    {
        var current = display!.Current;
        if (current == null)
            return;

        var currentModel = display.Screens[current.Value];
        if (!DisplayManager.NeedsKeyEvents(currentModel.Type))
            return;

        var target = currentModel.JavaModel;
        jvm.EventQueue.Enqueue<T>(x => x.Init(target, keyCode));
    }

    /// <summary>
    /// Convert game tick to emulator tick with no frametime mess.
    /// </summary>
    /// <param name="ticks">Game ticks.</param>
    public static ulong CycleToStep(long ticks)
    {
        // Negative cycle counts map to step 0, before the first real step, which NextStep starts
        // at 1.
        if (ticks < 0)
            return 0;

        // Rounds up in units of 1024 cycles: 2048 gives step 2, 2049 gives step 3, 0 gives step 0.
        var stepsReal = Math.DivRem(ticks, 1024L, out var rem);
        var stepsEmul = (ulong)(stepsReal + (rem != 0 ? 1 : 0));

        return stepsEmul;
    }

    /// <summary>
    /// Triggers when screen entry is in motion, before dispatching callbacks gathered in queue.
    /// </summary>
    public event Action? BeforeCallbacksDispatch;

    /// <summary>
    /// Should be called after jvm loads a snapshot to re-calculate tick &lt;-&gt; emultick values.
    /// </summary>
    public void SyncAfterLoad()
    {
        lock (this)
        {
            // Trackers are rewound to the first event not before the restored step, so replay
            // continues from the snapshot point.
            NextStep = CycleToStep(jvm.CycleNumber);
            foreach (var tracker in GetAllTrackers())
                tracker.CatchUpTo(NextStep);
        }
    }

    public IEnumerable<ITracker> GetAllTrackers()
    {
        // Sorted order fixes the tracker sequence that snapshot save and load both rely on.
        foreach (var keyCode in RegisteredKeyTrackers.OrderBy(x => x))
            yield return GetKeyTrackerOrCreate(keyCode);

        yield return touchTracker;
        yield return commandTracker;
        yield return singleSelectTracker;
        yield return multipleSelectTracker;
        yield return textChangeEventTracker;
        yield return midletStateTracker;
        yield return resizeTracker;
    }

    /// <summary>
    /// Layout: version, length-prefixed UTF-8 MIDlet info, key count and codes, active flag, then
    /// one length-prefixed blob per tracker in GetAllTrackers order.
    /// </summary>
    public void TakeSnapshot(Stream s)
    {
        lock (this)
        {
            Span<byte> span = stackalloc byte[4];

            System.Buffers.Binary.BinaryPrimitives.WriteInt32LittleEndian(span, TIMELINE_FILE_VERSION);
            s.Write(span);

            var fileInfo = midlet.Capture().ToString();
            var fileInfoBytes = System.Text.Encoding.UTF8.GetBytes(fileInfo);

            System.Buffers.Binary.BinaryPrimitives.WriteInt32LittleEndian(span, fileInfoBytes.Length);
            s.Write(span);
            s.Write(fileInfoBytes);

            System.Buffers.Binary.BinaryPrimitives.WriteInt32LittleEndian(span, RegisteredKeyTrackers.Count);
            s.Write(span);
            foreach (var key in RegisteredKeyTrackers.OrderBy(x => x))
            {
                System.Buffers.Binary.BinaryPrimitives.WriteInt32LittleEndian(span, key);
                s.Write(span);
            }

            s.WriteByte((byte)(MIDletActive.Value ? 1 : 0));

            foreach (var tracker in GetAllTrackers())
                tracker.TakeSnapshot(s);
        }
    }

    public CompactMIDletInfo LoadSnapshot(Stream s)
    {
        lock (this)
        {
            var r = new BinaryReader(s, System.Text.Encoding.UTF8, true);

            if (r.ReadInt32() != TIMELINE_FILE_VERSION)
                throw new InvalidOperationException("Non-compatible timeline file version.");

            var fileInfoLength = r.ReadInt32();
            var fileInfo = CompactMIDletInfo.FromJson(r.ReadBytes(fileInfoLength));

            // Drop all key trackers, if they exist.
            deleteKeyTrackers();
            var trackerCount = r.ReadInt32();
            for (var i = 0; i < trackerCount; i++)
                GetKeyTrackerOrCreate(r.ReadInt32());

            MIDletActive.Value = r.ReadByte() != 0;

            foreach (var tracker in GetAllTrackers())
            {
                var dataLength = r.ReadInt32();
                var data = r.ReadBytes(dataLength);
                tracker.ApplySnapshot(data);
            }


            return fileInfo;
        }
    }

    /// <summary>
    /// Determines if any trackers are in active state, this means
    /// the runtime is still running.
    /// </summary>
    public bool AnyTrackerActive => GetAllTrackers().Any(x => x.IsInActiveState);

    private void onJvmTick(long rawTick)
    {
        var step = CycleToStep(rawTick);

        lock (this)
        {
            checkAndDispatchKeys(step);
            checkAndDispatchTouches(step);
            checkAndDispatchCommands(step);
            checkAndDispatchChoiceEvents(step);
            checkAndDispatchText(step);
            checkAndDispatchResize(step);

            // Module's role ends here.
            // These two should be managed externally.
            BeforeCallbacksDispatch?.Invoke();
            CallbackQueue.Dispatch(jvm);
            // Lifecycle changes run after callbacks so events and callbacks from the same step
            // reach the app before it is paused or destroyed.
            checkAndDispatchMIDletState(step);

            // Input arriving before the next tick is stamped with the step after this one.
            NextStep = step + 1;
        }
    }
}
