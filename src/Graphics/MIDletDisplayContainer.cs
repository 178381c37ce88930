/*
 * Fits the MIDlet's drawable content into its parent every frame, in one of two behaviours set by
 * the MIDlet info. In constant-size mode the content keeps the injected real display size and is
 * either fitted to the parent or given the configured scale and physical rotation. In
 * native-window mode the content takes the MIDlet's own scale, and the event router is asked to
 * resize the display to fill the parent.
 */
using System;
using System.Threading;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Primitives;
using MahoLator.Game.EventsV2;
using MahoLator.Game.Models;
using osuTK;

namespace MahoLator.Game.Graphics;

public sealed partial class MIDletDisplayContainer : Container
{
    /// <summary>
    /// Children added to this container go into this centred inner container, and Update sizes,
    /// scales and rotates it.
    /// </summary>
    protected override Container<Drawable> Content { get; } = new Container
    {
        Anchor = Anchor.Centre,
        Origin = Anchor.Centre,
    };

    public MIDletDisplayContainer()
    {
        RelativeSizeAxes = Axes.Both;

        AddInternal(Content);
    }

    [Resolved]
    private IBindable<Vector2I> realDisplaySize { get; set; } = null!;

    [Resolved]
    private Bindable<DisplayRotation> physicalRotation { get; set; } = null!;

    [Resolved]
    private EventRouterV2 router { get; set; } = null!;

    private readonly Bindable<DisplayBehaviour> behaviour = new(DisplayBehaviour.ConstantSize);

    private readonly BindableBool autoscale = new(false);
    private readonly BindableNumber<float> nativeDisplayScale = new();
    private readonly BindableNumber<float> visualDisplayScale = new();

    [BackgroundDependencyLoader]
    private void load(RuntimeMIDletInfo midlet, MLConfig config)
    {
        nativeDisplayScale.BindTo(midlet.DisplayScale);
        behaviour.BindTo(midlet.DisplayBehaviour);

        config.BindWith<float>(MLGlobalSetting.MIDletScale, visualDisplayScale);
        config.BindWith<bool>(MLGlobalSetting.AutosizeMIDlet, autoscale);
    }

    private Vector2I lastNativeSize;

    protected override void LoadComplete()
    {
        base.LoadComplete();
        // Seeds the comparison so that native-window mode only requests a resize when the size
        // derived from the parent differs from the current display size.
        lastNativeSize = realDisplaySize.Value;
    }

    protected override void Update()
    {
        base.Update();

        var parentSize = Parent!.ChildSize;

        switch (behaviour.Value)
        {
            case DisplayBehaviour.ConstantSize:
                var size = realDisplaySize.Value;
                Content.Size = size;
                lastNativeSize = size;

                if (autoscale.Value)
                {
                    // Uniform fit: a 480x800 parent and a 240x320 display give ratios 2 and 2.5,
                    // so the content is scaled by 2 and keeps its aspect ratio.
                    var ratio = parentSize / size;
                    Content.Scale = new Vector2(Math.Min(ratio.X, ratio.Y));
                    Content.Rotation = 0;
                }
                else
                {
                    Content.Scale = new Vector2(visualDisplayScale.Value);
                    // Each step of the rotation enum's integer value turns the content a further
                    // 90 degrees.
                    Content.Rotation = (int)physicalRotation.Value * 90;
                }
                break;

            case DisplayBehaviour.AsNativeWindow:
                var scale = nativeDisplayScale.Value;
                // Example: an 800x600 parent with scale 2 asks for a 400x300 display.
                var newSize = (parentSize / scale).Round();

                Content.Scale = new Vector2(scale);
                Content.Size = lastNativeSize;

                Content.Rotation = 0f;

                if (newSize != lastNativeSize)
                {
                    bool lockTaken = false;
                    try
                    {
                        // TryEnter with no timeout returns at once if another thread holds the
                        // router. The resize is then skipped and, because lastNativeSize is
                        // unchanged, retried on the next frame.
                        Monitor.TryEnter(router, ref lockTaken);
                        if (lockTaken)
                        {
                            router.ResizeDisplay(newSize.X, newSize.Y);
                            lastNativeSize = newSize;
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(router);
                    }
                }
                break;
        }
    }
}
