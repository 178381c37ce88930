/*
 * Wraps a screen stack with a loading overlay that appears whenever a screen is pushed and
 * disappears when that screen finishes loading.
 */
using MahoLator.Game.Graphics.Belle;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Screens;

namespace MahoLator.Game.Graphics;

public partial class MLScreenStack : CompositeDrawable
{
    public readonly ScreenStack Stack;

    private readonly Drawable loader;

    public MLScreenStack()
    {
        RelativeSizeAxes = Axes.Both;

        AddInternal(Stack = new ScreenStack());

        // Added after the stack, so the overlay draws above the screens; it starts hidden.
        AddInternal(loader = new Container
        {
            Alpha = 0f,
            RelativeSizeAxes = Axes.Both,
            Children =
            [
                new EmptyScreenHeader(),
                new Container
                {
                    RelativeSizeAxes = Axes.Both,
                    Padding = new MarginPadding(20) { Top = 100 },
                    Child = new BelleLoadingSpinner(),
                },
            ],
        });

        Stack.ScreenPushed += onPush;
    }

    private void onPush(IScreen from, IScreen to)
    {
        loader.Alpha = 1f;
        // Each push attaches a handler to the incoming screen, so the overlay stays visible until
        // that screen's load completes.
        to.AsDrawable().OnLoadComplete += _ => loader.Alpha = 0f;
    }
}
