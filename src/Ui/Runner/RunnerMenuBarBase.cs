using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Models;
using MahoLator.Game.Ui.Runner.Components;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Extensions.ObjectExtensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osuTK;

#nullable enable

namespace MahoLator.Game.Ui.Runner
{
    public abstract class RunnerMenuBarBase : CompositeDrawable
    {
        public const int HEIGHT = 40;

        protected readonly FillFlowContainer LeftFlow;
        protected readonly FillFlowContainer RightFlow;
        private readonly SpriteText screenNameText;
        private readonly Bindable<string?> screenName;

        [ResolvedAttribute]
        private RuntimeMIDletInfo midlet { get; set; } = null!;

        protected RunnerMenuBarBase()
        {
            LeftFlow = new FillFlowContainer();
            RightFlow = new FillFlowContainer();
            screenNameText = new SpriteText { Font = BelleFonts.BoldNokiaSans.With(size: 30f) };
            screenName = new Bindable<string?>();
        }

        [BackgroundDependencyLoader]
        private void load(RunnerScreen runner)
        {
            screenName.BindTo(runner.ScreenName);

            RelativeSizeAxes = Axes.X;
            Height = HEIGHT;
            // Kept present while hidden so it keeps loading and updating.
            AlwaysPresent = true;

            LeftFlow.AutoSizeAxes = Axes.X;
            // Flows are 30 units tall, offset 5 down, centring them in the 40-unit bar: 5 + 30 + 5
            // = 40.
            LeftFlow.Height = 30f;
            LeftFlow.X = 5f;
            LeftFlow.Y = 5f;

            LeftFlow.Add(new MIDletIcon(midlet)
            {
                Size = new Vector2(30f),
                Margin = new MarginPadding { Right = 10 },
            });

            LeftFlow.Add(new SpriteText { Current = midlet.DisplayableName }
                         .With(x => x.Font = BelleFonts.BoldNokiaSans.With(size: 30f)));
            LeftFlow.Add(screenNameText);

            RightFlow.AutoSizeAxes = Axes.X;
            RightFlow.Height = 30f;
            // Negative X because the flow is anchored top-right, giving a 5-unit inset from the
            // right edge.
            RightFlow.X = -5f;
            RightFlow.Y = 5f;
            RightFlow.Spacing = new Vector2(5f);
            RightFlow.Anchor = RightFlow.Origin = Anchor.TopRight;

            // The bar body comes first so both flows draw on top of it.
            InternalChildren = new Drawable[]
            {
                new BelleBarBody { RelativeSizeAxes = Axes.Both },
                LeftFlow,
                RightFlow,
            };
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();
            // Bound here with immediate firing, so the label shows the current name at load and
            // not only on later changes.
            screenName.BindValueChanged(onScreenNameChange, true);
        }

        private void onScreenNameChange(ValueChangedEvent<string?> e)
        {
            // An empty or null name hides the separator; otherwise "Menu" becomes " | Menu" after
            // the app name.
            screenNameText.Text = string.IsNullOrEmpty(e.NewValue) ? string.Empty : $" | {e.NewValue}";
        }

        protected void AddCommonStateIcons()
        {
            LeftFlow.Add(new DebugBuildStateIcon());
            LeftFlow.Add(new DebuggerStateIcon());
            LeftFlow.Add(new StrictStateIcon());
            // The cross icon is shown only when compilation is not definitely on and strict mode
            // is off.
            if (midlet.Compilation.Value != Tristate.True && !midlet.StrictMode)
                LeftFlow.Add(new CrossStateIcon());
        }
    }
}
