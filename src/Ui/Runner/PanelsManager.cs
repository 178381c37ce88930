/*
 * Manages the runner's tool panels. The AvailablePanels table links each panel type to an icon, a
 * key action and a default position. The constructor builds one position bindable per type and a
 * lookup from action to type. A bound key press or a call to TogglePanel creates the panel by
 * reflection, records it in openedPanels and places it in the bottom container, the side container
 * or a floating window. Changing a type's position bindable moves its open panel, and closing a
 * panel disposes it unless the panel reports CanClose as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Debugger;
using MahoLator.Game.Input;
using MahoLator.Game.Ui.Runner.Components;
using MahoLator.Game.Ui.Runner.Panels;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Extensions.ListExtensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using osu.Framework.Lists;

#nullable enable

namespace MahoLator.Game.Ui.Runner
{
    public partial class PanelsManager : Drawable, IKeyBindingHandler<RunnerAction>
    {
        [ResolvedAttribute]
        private SidePanelsContainer sides { get; set; } = null!;
        [ResolvedAttribute]
        private BottomPanelsContainer bottom { get; set; } = null!;
        [ResolvedAttribute]
        private IToastsContainer toasts { get; set; } = null!;
        [ResolvedAttribute]
        private RunnerScreen runner { get; set; } = null!;

        /// <summary>
        /// Each panel type and each action may appear only once, because ToDictionary in the
        /// constructor throws on duplicate keys. Each type must derive from RunnerPanel and have a
        /// public parameterless constructor, since TogglePanel creates it through Activator and
        /// casts the result.
        /// </summary>
        public virtual (Type Panel, IconUsage Icon, RunnerAction Action, PanelPosition Position)[] AvailablePanels { get; } =
        {
            (typeof(DebuggerPanel), FontAwesome.Solid.Bug, RunnerAction.ToggleDebugger, PanelPosition.Bottom),
            (typeof(StdoutPanel), FontAwesome.Solid.Terminal, RunnerAction.ToggleStdout, PanelPosition.Left),
            (typeof(LogPanel), FontAwesome.Solid.Scroll, RunnerAction.ToggleLog, PanelPosition.Left),
            (typeof(ClockPanel), FontAwesome.Solid.Clock, RunnerAction.ToggleClock, PanelPosition.Left),
            (typeof(StatisticsPanel), FontAwesome.Solid.Glasses, RunnerAction.ToggleStats, PanelPosition.Left),
            (typeof(NumericKeypad), FontAwesome.Solid.Keyboard, RunnerAction.ToggleKeypad, PanelPosition.Bottom),
            (typeof(EventRouterPanel), FontAwesome.Solid.Directions, RunnerAction.ToggleEventRouter, PanelPosition.Right),
            (typeof(TimelinePanel), FontAwesome.Solid.ExchangeAlt, RunnerAction.ToggleTimeline, PanelPosition.Bottom),
        };

        /// <summary>
        /// Holds one bindable per panel type, whether or not that panel is open, so a panel reopens
        /// where it was last placed.
        /// </summary>
        private readonly SlimReadOnlyDictionaryWrapper<Type, Bindable<PanelPosition>> positions;

        private readonly SlimReadOnlyDictionaryWrapper<RunnerAction, Type> panelsBinds;

        /// <summary>
        /// Holds the panels now on screen, keyed by type, so there is at most one instance per
        /// type.
        /// </summary>
        private readonly Dictionary<Type, RunnerPanel> openedPanels = new();

        public PanelsManager()
        {
            positions = AvailablePanels.ToDictionary(x => x.Panel, x => new Bindable<PanelPosition>(x.Position)).AsSlimReadOnly();
            panelsBinds = AvailablePanels.ToDictionary(x => x.Action, x => x.Panel).AsSlimReadOnly();

            // Each subscription captures its own type t, so a change to StdoutPanel's bindable
            // reaches onPanelMove with typeof(StdoutPanel).
            foreach (var (t, v) in positions)
                v.BindValueChanged(e => onPanelMove(t, e.OldValue, e.NewValue));
        }

        private void onPanelMove(Type type, PanelPosition from, PanelPosition to)
        {
            // A closed panel is not moved here; it opens at the new position the next time it is
            // toggled.
            var panel = openedPanels.GetValueOrDefault(type);

            if (panel is null)
                return;

            if (from == to)
                return;

            // Left and right both live in the side container, so a move from Left to Right only
            // re-lays out that container instead of reparenting the panel.
            if (isSide(from) && isSide(to))
            {
                sides.RefreshPositioning();
                return;
            }

            // The panel is detached without disposing, because the same instance is added again at
            // its new place.
            removePanelFromScene(panel, false);
            addPanelToScene(panel, to);
        }

        private static void removePanelFromScene(RunnerPanel p, bool dispose)
        {
            // Finds the host from the panel's parent: the side container directly, or one level up
            // for a floating window or another RunnerPanel container such as the bottom one. The
            // cases are tested in order, and if none matches, nothing is removed.
            switch (p.Parent)
            {
                case SidePanelsContainer sp:
                    sp.Remove(p, dispose);
                    break;

                case var x when x?.Parent is RunnerPanelWindow window:
                    window.Remove(p, dispose);
                    // addPanelToScene creates each window holding only this panel, so the empty
                    // window is expired.
                    window.Expire();
                    break;

                case var x when x?.Parent is Container<RunnerPanel> container:
                    container.Remove(p, dispose);
                    break;
            }
        }

        private void addPanelToScene(RunnerPanel p, PanelPosition to)
        {
            switch (to)
            {
                case PanelPosition.Floating:
                    // A floating panel gets a new window of its own, opened by the runner screen.
                    // A position that matches no case places the panel nowhere.
                    runner.OpenWindow(new RunnerPanelWindow { p, });
                    break;
                case PanelPosition.Bottom:
                    bottom.Add(p);
                    break;

                case var x when isSide(x):
                    sides.Add(p);
                    break;
            }
        }

        /// <summary>
        /// Opens the panel of this type at its stored position, or closes it if it is open and
        /// allows closing.
        /// </summary>
        public void TogglePanel(Type type)
        {
            if (openedPanels.TryGetValue(type, out var panel))
            {
                // A panel that refuses to close stays open, and the user is told so through a
                // toast.
                if (!panel.CanClose)
                {
                    toasts.Push(ToastType.Info, "This panel can't be closed now.");
                    return;
                }

                // The panel leaves the map before the disposing removal, so the map never keeps a
                // disposed panel.
                openedPanels.Remove(type);
                removePanelFromScene(panel, true);
                return;
            }

            // Every open makes a fresh instance, so a closed panel's state is lost. positions only
            // has types from AvailablePanels, so any other type fails at the lookup below.
            panel = (RunnerPanel)Activator.CreateInstance(type)!;
            openedPanels.Add(type, panel);
            addPanelToScene(panel, positions[type].Value);
        }

        /// <summary>
        /// Returns the shared bindable; setting its value moves the open panel through onPanelMove.
        /// </summary>
        public Bindable<PanelPosition> GetPositionFor(RunnerPanel panel) => positions[panel.GetType()];

        public bool OnPressed(KeyBindingPressEvent<RunnerAction> e)
        {
            // Key repeats are ignored, so holding a key toggles only once. Actions missing from
            // the table return false, leaving them for other handlers.
            if (e.Repeat || !panelsBinds.TryGetValue(e.Action, out var type))
                return false;

            TogglePanel(type);
            return true;
        }

        public virtual bool AllowStateViewTools => true;

        private static bool isSide(PanelPosition pos) => pos is PanelPosition.Left or PanelPosition.Right;

        public void OnReleased(KeyBindingReleaseEvent<RunnerAction> e)
        {
        }
    }
}
