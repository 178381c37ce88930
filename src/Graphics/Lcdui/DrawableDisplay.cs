/*
 * Shows the MIDlet's current screen inside a stack of layers: a key-binding layer that dispatches
 * keyboard events, a container holding either the current displayable's drawable or an empty-state
 * placeholder, and a dimming paused overlay on top. SetCurrent and ApplyResize pass their work to
 * the update thread through the scheduler. setCurrent swaps the container's child, calls the
 * caller's callback with the JVM, then pushes the new title and commands to the runner and the
 * screen menu. Both input propagation and the overlay follow the router's MIDletActive bindable.
 */
using System;
using System.Linq;
using MahoLator.Game.Graphics.Lcdui.Dispatchers;
using MahoLator.Game.Input;
using MahoLator.Game.Models;
using MahoLator.Game.Toolkits.Display;
using MahoLator.Game.Ui.Runner;
using MahoLator.Game.Utils;
using MahoTrans.Runtime;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Graphics.Lcdui
{
	[Cached]
	public partial class DrawableDisplay : CompositeDrawable
	{
		/// <summary>
		/// The placeholder is kept in a field and reused across screen changes, so it is never
		/// disposed by the container.
		/// </summary>
		private readonly Drawable noScreens;
		private readonly Container container;
		public Bindable<Vector2I> FullscreenSize = new();

		[Resolved]
		private JvmWrapper jvm { get; set; } = null!;

		[Resolved]
		private RunnerScreen runner { get; set; } = null!;

		public DrawableDisplay()
		{
			RelativeSizeAxes = Axes.Both;

			noScreens = new DrawSizePreservingFillContainer
			{
				RelativeSizeAxes = Axes.Both,
				Strategy = DrawSizePreservationStrategy.Minimum,
				TargetDrawSize = new Vector2(500),
				Child = new EmptyState("There is no active screen", "MIDlet displays nothing or something went wrong."),
			};

			AddInternal(new MIDletKeyBindings
			{
				RelativeSizeAxes = Axes.Both,
				Child = new KeyboardEventsDispatcher(),
			});

			// Lower depth draws in front, so this layer sits above the key dispatcher, the overlay
			// at -10 above it, and the optional black backdrop at depth 1 behind everything.
			AddInternal(container = new LCDUIKeyBindings
			{
				RelativeSizeAxes = Axes.Both,
				Child = noScreens,
				Depth = -5,
			});

			AddInternal(pausedOverlay = new Container
			{
				Alpha = 0,
				RelativeSizeAxes = Axes.Both,
				Depth = -10,
				Children = new Drawable[]
				{
					new Box
					{
						RelativeSizeAxes = Axes.Both,
						Colour = Colour4.Black,
						Alpha = 0.8f,
					},
					new DrawSizePreservingFillContainer
					{
						RelativeSizeAxes = Axes.Both,
						Strategy = DrawSizePreservationStrategy.Minimum,
						TargetDrawSize = new Vector2(500),
						Child = new EmptyState("MIDlet is paused", "Unpause it to interact with display."),
					},
				},
			});
		}

		private IBindable<bool>? midletActive;
		private readonly Container pausedOverlay;

		[BackgroundDependencyLoader]
		private void load(MLConfig config, EventsV2.EventRouterV2 router)
		{
			// The opaque black backdrop is added only when screen transparency is turned off.
			if (!config.Get<bool>(MLGlobalSetting.MIDletScreenTransparency))
			{
				AddInternal(new Box
				{
					Colour = Colour4.Black,
					RelativeSizeAxes = Axes.Both,
					Depth = 1,
				});
			}

			midletActive = router.MIDletActive.GetBoundCopy();
			// Because the callback does not run at once, the overlay keeps its initial Alpha of 0
			// until the value first changes.
			midletActive?.BindValueChanged(e => pausedOverlay.Alpha = e.NewValue ? 0 : 1, false);
		}

		/// <summary>
		/// Before load binds the state, midletActive is null and input passes through; afterwards,
		/// input to the subtree is cut off while the MIDlet is inactive.
		/// </summary>
		public override bool PropagatePositionalInputSubTree => midletActive?.Value ?? true;
		public override bool PropagateNonPositionalInputSubTree => midletActive?.Value ?? true;

		public void SetCurrent(DisplayableModelBase? to, Action<JvmState> callback)
		{
			Scheduler.RunOnUpdateBlocking(setCurrent, (to, callback));
		}

		public void ApplyResize(int w, int h)
		{
			Scheduler.RunOnUpdateBlocking(applyResize, (w, h));
		}

		private void applyResize((int w, int h) x)
		{
			FullscreenSize.Value = new Vector2I(x.w, x.h);
		}

		private void setCurrent((DisplayableModelBase? displayable, Action<JvmState> callback) args)
		{
			// Passing false detaches the children without disposing them, so the placeholder and
			// cached displayable drawables can be added again later.
			container.Clear(false);
			if (args.displayable is null)
			{
				container.Add(noScreens);
			}
			else
			{
				var drawable = args.displayable.GetOrCreateDrawable(jvm.Jvm);
				// A drawable reused from an earlier SetCurrent is already loaded; only a new one
				// is loaded here, synchronously, before it is added.
				if (!drawable.IsLoaded)
					LoadComponent(drawable);
				container.Add(drawable);
			}

			// The callback runs after the new drawable is in place and before the title and
			// commands are refreshed.
			args.callback(jvm.Jvm);
			ScreenTitleUpdated(args.displayable?.Title);
			// SetCommands finds the drawable just added; with a null displayable, only the
			// placeholder is present, so it returns early.
			SetCommands(args.displayable?.Commands, args.displayable?.ImplicitSelectCommand);
		}

		public void ScreenTitleUpdated(string? title)
		{
			Schedule(t =>
			{
				runner.ScreenName.Value = t;
			}, title);
		}

		public void SetCommands(MLCommand[]? commands, MLCommand? selectCommand)
		{
			var currentScreen = GetCurrentOrNull();
			if (currentScreen is null)
				return;

			currentScreen.ScreenMenu.UpdateCommands(commands);

			if (currentScreen is IHasImplicitSelect hasImplicitSelect)
				hasImplicitSelect.ImplicitSelectCommand = selectCommand;
		}

		public DrawableScreenMenu? ScreenMenu => GetCurrentOrNull()?.ScreenMenu;

		public DrawableDisplayable? GetCurrentOrNull()
		{
			// OfType skips the placeholder, so this returns null whenever no displayable is shown.
			if (container.Count == 0)
				return null;

			return container.OfType<DrawableDisplayable>().FirstOrDefault();
		}

		protected override void Dispose(bool isDisposing)
		{
			base.Dispose(isDisposing);
			// The placeholder may be detached at this point, so it is disposed explicitly.
			noScreens.RemoveAndDisposeImmediately();
		}
	}

	[Cached]
	public abstract partial class DrawableDisplayable : CompositeDrawable
	{
		[Resolved]
		protected JvmWrapper Jvm { get; private set; } = null!;

		public Reference JavaModel { get; }
		public readonly DrawableScreenMenu ScreenMenu;

		/// <summary>
		/// The base for screen drawables: each one carries its Java reference and its own screen
		/// menu, drawn at depth -10 in front of content left at the default depth.
		/// </summary>
		protected DrawableDisplayable(Reference javaModel)
		{
			JavaModel = javaModel;
			ScreenMenu = new DrawableScreenMenu
			{
				Depth = -10,
			};
			AddInternal(ScreenMenu);

			RelativeSizeAxes = Axes.Both;
		}
	}
}
