/*
 * Hosts game content and opens one shared context menu, on the positional or focused options key
 * binding, for a drawable that supplies menu items. Children go into an inner content layer. Above
 * it sit a blocker that dims the screen and captures input, a layer holding a proxy of the menu
 * target so the target draws above the dimming, and the menu itself. After children update each
 * frame, the menu follows a stored point on its target and is kept inside this container. It
 * closes if the target leaves the container or stops being present.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Input;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Events;
using osu.Framework.Input.States;
using osu.Framework.Testing;
using osuTK;
using System;
using System.Linq;
using System.Reflection;
using MahoLator.Game.Input;
using MahoLator.Game.Models;

namespace MahoLator.Game.Graphics.Belle.Menu
{
    [Cached]
    public partial class BelleContextMenuContainer : CursorEffectContainer<BelleContextMenuContainer, IHasMLMenu>, IKeyBindingHandler<GlobalAction>
    {
        private partial class Blocker : Box, IKeyBindingHandler<GlobalAction>
        {
            private readonly BelleContextMenuContainer container;

            public Blocker(BelleContextMenuContainer container)
            {
                this.container = container;
                RelativeSizeAxes = Axes.Both;
                Alpha = 0;
                Colour = Colour4.Black;
            }

            /// <summary>
            /// While faded in, any click outside the menu lands here; it closes the menu and
            /// consumes the click so nothing beneath reacts.
            /// </summary>
            protected override bool OnMouseDown(MouseDownEvent e)
            {
                container.CloseMenu();
                return true;
            }

            /// <summary>
            /// Consuming hover and move keeps the covered content from reacting to the pointer
            /// while the blocker is up.
            /// </summary>
            protected override bool OnHover(HoverEvent e) => true;
            protected override bool OnMouseMove(MouseMoveEvent e) => true;

            /// <summary>
            /// Return or either options binding closes the menu. Every other action is also
            /// reported as handled, so it goes no further than the blocker.
            /// </summary>
            public bool OnPressed(KeyBindingPressEvent<GlobalAction> e)
            {
                if (e.Action == GlobalAction.Return || e.Action == GlobalAction.OptionsFocused || e.Action == GlobalAction.OptionsPositional)
                    container.CloseMenu();
                return true;
            }

            public void OnReleased(KeyBindingReleaseEvent<GlobalAction> e) { }
        }

        private readonly BelleContextMenu menu;
        private Drawable? menuTarget;
        private Vector2 targetRelativePosition;
        private readonly Blocker blocker;
        private readonly Container content, proxyContainer;
        /// <summary>
        /// Children added from outside go into content, which is drawn beneath the blocker, the
        /// proxy layer and the menu, in that order.
        /// </summary>
        protected override Container<Drawable> Content => content;

        /// <summary>
        /// Reflected handle to Drawable's private proxy field. Each open calls CreateProxy on the
        /// target, and CloseMenu clears this field so the same target can be proxied again later.
        /// </summary>
        private readonly FieldInfo proxyField;

        public BelleContextMenuContainer()
        {
            AddInternal(content = new Container { RelativeSizeAxes = Axes.Both });
            AddInternal(blocker = new Blocker(this));
            AddInternal(proxyContainer = new Container { RelativeSizeAxes = Axes.Both });
            AddInternal(menu = new BelleContextMenu());
            RelativeSizeAxes = Axes.Both;
            proxyField = typeof(Drawable).GetField("proxy", BindingFlags.Instance | BindingFlags.NonPublic)!;
        }

        /// <summary>
        /// Copies this container's auto-size axes onto content and makes content relative on the
        /// remaining axes, so it sizes like the whole container. Both are reset to None first
        /// because one axis cannot be relative and auto-sized at the same moment.
        /// </summary>
        protected override void OnSizingChanged()
        {
            base.OnSizingChanged();

            content.RelativeSizeAxes = Axes.None;
            content.AutoSizeAxes = Axes.None;
            content.RelativeSizeAxes = Axes.Both & ~AutoSizeAxes;
            content.AutoSizeAxes = AutoSizeAxes;
        }

        private bool openMenuForHovered(InputState s)
        {
            // find the first hovered drawable whose MenuItems property is non-null
            var result = FindTargets().Select(t => (Hoverable: t, MenuItems: t.PositionalContextMenuItems))
                                      .FirstOrDefault(result => result.MenuItems != null);
            // When no hovered target has items, FirstOrDefault yields a default tuple, so both
            // target and items are null.
            var target = result.Hoverable;
            var items = result.MenuItems;

            menuTarget = (Drawable)target;

            // A null target, null items or an empty array leaves nothing to show. An open menu is
            // closed, and returning false leaves the key binding unhandled.
            if (menuTarget == null || items == null || items.Length == 0)
            {
                if (menu.State == MenuState.Open) menu.Close();
                return false;
            }

            menu.Items = items;

            // The mouse point is kept in the target's own space; UpdateAfterChildren maps it back
            // each frame so the menu follows the target if it moves.
            targetRelativePosition = menuTarget.ToLocalSpace(s.Mouse.Position);
            menu.Open();

            // The proxy sits in the layer above the blocker, so the target stays undimmed beside
            // its menu.
            proxyContainer.Add(menuTarget.CreateProxy());
            blocker.FadeTo(0.5f, 500, Easing.Out);

            return true;
        }

        private bool openMenuForFocused()
        {
            var focused = GetContainingInputManager().FocusedDrawable;
            MLMenuItem[]? items = null;
            Drawable? target = null;

            // attempt to find a focused drawable whose MenuItems property is non-null
            var focusable = content.ChildrenOfType<IHasMLMenu>().ToList();

            // If the focused drawable is an IHasMLMenu inside content, only its positional items
            // are tried. A null result ends the search with no menu.
            if (focusable.Contains(focused as IHasMLMenu))
            {
                var showable = (IHasMLMenu)focused!;
                items = showable.PositionalContextMenuItems;

                if (items != null)
                    target = showable.ContextMenuTarget;
            }
            else // otherwise, take the last one whose non-positional MenuItems are non-null
            {
                // The scan runs backwards, so the last IHasMLMenu in ChildrenOfType order with
                // non-null non-positional items wins.
                for (int i = focusable.Count - 1; i >= 0; i--)
                {
                    items = focusable[i].NonPositionalContextMenuItems;
                    if (items != null)
                    {
                        target = focusable[i].ContextMenuTarget;
                        break;
                    }
                }
            }

            if (items == null || items.Length == 0)
            {
                if (menu.State == MenuState.Open) menu.Close();
                return false;
            }

            menuTarget = target;
            menu.Items = items;

            // With no mouse point, the menu anchors at the centre of the target; a 100 by 40
            // target gives the point (50, 20).
            targetRelativePosition = target!.DrawSize / 2f;
            menu.Open();

            proxyContainer.Add(target.CreateProxy());
            blocker.FadeTo(0.5f, 500, Easing.Out);

            return true;
        }

        public void CloseMenu()
        {
            menu.Close();
            // Transforms are cleared before alpha is zeroed, so an unfinished 500 ms fade-in
            // cannot raise it again.
            blocker.ClearTransforms();
            blocker.Alpha = 0;
            proxyContainer.Clear();
            // Clears the proxy reference on the old target; there is none when no menu was open.
            if (menuTarget != null)
                proxyField.SetValue(menuTarget, null);
            menuTarget = null;
        }

        protected override void UpdateAfterChildren()
        {
            base.UpdateAfterChildren();

            // Nothing to place while the menu is closed or has no target.
            if (this.menu.State != MenuState.Open || menuTarget == null) return;

            // close menu when the parent closes or the menu target is hidden
            if (menuTarget.FindClosestParent<BelleContextMenuContainer>() != this || !menuTarget.IsPresent)
            {
                CloseMenu();
                return;
            }

            // The stored point is converted into this container's space to give the menu's
            // top-left corner.
            Vector2 pos = menuTarget.ToSpaceOfOtherDrawable(targetRelativePosition, this);

            // "flip" the menu around based on nearest window edge in any direction
            Vector2 overflow = pos + menu.DrawSize - DrawSize;
            // Example: with a container 800 wide, a menu 200 wide and an anchor at x 700, the
            // overflow is 100, so x becomes 600 and the menu's right edge meets the container
            // edge. The shift is capped at the menu width, so the menu moves at most to the other
            // side of the point.
            if (overflow.X > 0)
                pos.X -= Math.Clamp(overflow.X, 0, menu.DrawWidth);
            if (overflow.Y > 0)
                pos.Y -= Math.Clamp(overflow.Y, 0, menu.DrawHeight);
            // The left and top checks run last, so a menu larger than the container keeps its
            // top-left edge on screen.
            if (pos.X < 0)
                pos.X += Math.Clamp(-pos.X, 0, menu.DrawWidth);
            if (pos.Y < 0)
                pos.Y += Math.Clamp(-pos.Y, 0, menu.DrawHeight);

            menu.Position = pos;
        }

        public bool OnPressed(KeyBindingPressEvent<GlobalAction> e)
        {
            // Other actions return false so other handlers can take them.
            if (e.Action == GlobalAction.OptionsPositional) return openMenuForHovered(e.CurrentState);
            if (e.Action == GlobalAction.OptionsFocused) return openMenuForFocused();
            return false;
        }

        public void OnReleased(KeyBindingReleaseEvent<GlobalAction> e) { }
    }
}
