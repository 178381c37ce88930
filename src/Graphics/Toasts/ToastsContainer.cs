/*
 * Hosts toasts in a bottom-centred stack, confirmation sparks at given drawables, and a no-network
 * icon. Public calls may come from any thread and are moved onto the update thread through the
 * scheduler. Children run on a framed clock built over one stopwatch, and the stack sets that
 * stopwatch's rate to zero while hovered. This pauses toast countdowns and the no-network expiry
 * together.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Events;
using osu.Framework.Logging;
using osu.Framework.Timing;
using osuTK;

namespace MahoLator.Game.Graphics.Toasts;

#nullable enable

public partial class ToastsContainer : Container, IToastsContainer
{
    private readonly FillFlowContainer<Notification> stack;
    private NoNetworkIcon? noNet = null;
    private double noNetExpireTime;

    [Cached]
    private readonly StopwatchClock clock = new(true);

    public ToastsContainer()
    {
        // Negative depth draws this container above siblings that keep the default depth.
        Depth = -10;
        RelativeSizeAxes = Axes.Both;
        stack = new Stack(clock);
        Add(stack);
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();
        // Wrapping the shared stopwatch makes its rate changes pause or resume every child that
        // uses this clock.
        Clock = new FramedClock(clock);
    }

    public void Push(ToastType type, string message)
    {
        // With forceScheduled false the call runs inline on the update thread and is queued from
        // other threads.
        Scheduler.Add(push, (type, message), false);
    }

    private void push((ToastType type, string message) toast)
    {
        Logger.Log("Toast shown: " + toast.message, LoggingTarget.Network);
        // Position 0 places the newest toast first in the vertical flow.
        stack.Insert(0, new Notification(toast.type, toast.message));
    }

    public void Confirm(Drawable on)
    {
        // The target's centre is read when Confirm is called and converted to this container's
        // space. The spark, whose origin is centred, lands there even if the target moves later.
        var pos = ToLocalSpace(on.ScreenSpaceDrawQuad).Centre;
        Schedule(() =>
        {
            LoadComponentAsync(new ConfirmationSpark(), x =>
            {
                x.Position = pos;
                Add(x);
            });
        });
    }

    public void NotifyNoNetwork()
    {
        Scheduler.Add(notifyNoNetwork, false);
    }

    public void NotifyNetworkOk()
    {
        Scheduler.Add(() =>
        {
            // Setting the expiry just behind the current time makes the next Update remove the
            // icon.
            noNetExpireTime = Clock.CurrentTime - 1;
        }, false);
    }

    private void notifyNoNetwork()
    {
        if (noNet == null)
        {
            Add(noNet = new NoNetworkIcon());
        }

        // Each call adds the icon if it is absent and pushes its removal 5000 ms past now.
        noNetExpireTime = Clock.CurrentTime + 5000;
    }

    protected override void Update()
    {
        base.Update();
        if (noNet == null)
        {
            return;
        }

        if (Clock.CurrentTime > noNetExpireTime) // expire
        {
            // The reference is cleared right away while the old icon fades out, so a later
            // notification creates a new icon.
            noNet.FadeOut(500).Expire();
            noNet = null;
        }
    }

    private partial class Stack : FillFlowContainer<Notification>
    {
        private readonly StopwatchClock clock;

        public Stack(StopwatchClock c)
        {
            clock = c;
            Direction = FillDirection.Vertical;
            Width = 500;
            AutoSizeAxes = Axes.Y;
            Origin = Anchor.BottomCentre;
            Anchor = Anchor.BottomCentre;
        }

        protected override bool OnHover(HoverEvent e)
        {
            // Returning false lets the hover reach other handlers too.
            clock.Rate = 0;
            return false;
        }

        protected override void OnHoverLost(HoverLostEvent e)
        {
            clock.Rate = 1;
        }
    }
}
