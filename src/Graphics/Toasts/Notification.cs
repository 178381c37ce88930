/*
 * Shows one toast: a coloured rounded card holding a dark panel with an icon, the wrapped message,
 * and a faint progress bar that fills over a timeout based on message length. When the bar is
 * full, or on a click, close fades and shrinks the card and then removes it. The closing flag
 * ensures the exit animation starts only once, whichever trigger comes first.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using osu.Framework.Timing;
using osuTK;

namespace MahoLator.Game.Graphics.Toasts;

#nullable enable

public partial class Notification : CompositeDrawable
{
    private readonly Container body;
    private readonly Box progress;
    /// <summary>
    /// Display time in milliseconds, set from message length.
    /// </summary>
    private readonly int timeout;
    /// <summary>
    /// Set by the first call to close so later calls return at once.
    /// </summary>
    private bool closing;

    public Notification(ToastType level, string message)
    {
        // Each character adds 30 ms to a 3000 ms base, so a 100-character message stays for 6000
        // ms.
        timeout = message.Length * 30 + 3000;

        Anchor = Anchor.BottomCentre;
        Origin = Anchor.BottomCentre;
        RelativeSizeAxes = Axes.X;
        AutoSizeAxes = Axes.Y;

        var color = level.GetColor();

        InternalChild = body = new Container
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            AlwaysPresent = true,
            Children = new Container[]
            {
                new Container
                {
                    // The outer layer fills the card, and its thick border in the same colour
                    // rounds off the coloured background behind the padded panel.
                    RelativeSizeAxes = Axes.Both,
                    Masking = true,
                    CornerRadius = 25,
                    CornerExponent = 2,
                    BorderThickness = 40,
                    BorderColour = color,
                    MaskingSmoothness = 20,
                    Child = new Box
                    {
                        RelativeSizeAxes = Axes.Both,
                        Colour = color,
                    }
                },
                new Container
                {
                    AlwaysPresent = true,
                    AutoSizeAxes = Axes.Y,
                    RelativeSizeAxes = Axes.X,
                    Padding = new MarginPadding(20),
                    Child = new Container
                    {
                        AutoSizeAxes = Axes.Y,
                        RelativeSizeAxes = Axes.X,
                        Masking = true,
                        AlwaysPresent = true,
                        CornerRadius = 5,
                        Children = new Drawable[]
                        {
                            new Box
                            {
                                // Dark backdrop behind the progress bar, icon and text.
                                Colour = Colour4.Black,
                                RelativeSizeAxes = Axes.Both,
                            },
                            progress = new Box
                            {
                                Colour = Colour4.White,
                                RelativeSizeAxes = Axes.Both,
                                Width = 0.002f,
                                Alpha = 0.2f,
                            },
                            new SpriteIcon
                            {
                                Colour = color,
                                Size = new Vector2(20),
                                Anchor = Anchor.CentreLeft,
                                Origin = Anchor.CentreLeft,
                                X = 5,
                                Icon = level.GetIcon(),
                            },
                            new TextFlowContainer(x => x.Font = FontUsage.Default.With(size: 22))
                            {
                                Padding = new MarginPadding { Left = 30, Top = 5, Right = 5, Bottom = 5 },
                                RelativeSizeAxes = Axes.X,
                                AutoSizeAxes = Axes.Y,
                                Text = message
                            }
                        }
                    },
                }
            }
        };
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();
        // The bar grows from 0.2% to full width over the timeout, and close runs when it finishes.
        // Any pause in this drawable's clock also pauses the countdown.
        progress.ResizeWidthTo(1, timeout).Then().Schedule(close);
    }

    protected override bool OnClick(ClickEvent e)
    {
        // Removing the bar also drops its transforms, so the scheduled timeout close cannot
        // follow.
        progress.RemoveAndDisposeImmediately();
        // Gives the toast its own running clock so the close animation plays even if the shared
        // clock has been paused. ProcessFrame makes its time valid before close starts transforms
        // on it.
        Clock = new FramedClock(new StopwatchClock(true));
        Clock.ProcessFrame();
        close();
        // Returning true keeps the click from reaching drawables behind the toast.
        return true;
    }

    private void close()
    {
        if (closing) return;
        closing = true;
        // The body is AlwaysPresent, so after it fades it still holds its layout space while it
        // scales to zero. Expire then removes the toast.
        body.FadeOut(100).Then().ScaleTo(0, 200).Then().Schedule(() =>
        {
            Expire();
        });
    }
}
