/*
 * A popup that shows a navigable list of menu items over a background body, and starts hidden and
 * closed. Open resets the list selection and fades in, and Close fades out; the container that
 * owns the menu sets Items before opening it. Each frame, Update widens the menu to fit its widest
 * item text. Mouse presses on the menu are swallowed.
 */
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Input.Events;
using System.Collections.Generic;

namespace MahoLator.Game.Graphics.Belle.Menu
{
    public partial class BelleContextMenu : CompositeDrawable
    {
        public partial class BelleContextMenuList : NavigableList<MLMenuItem, BelleContextMenuItem>
        {
            public BelleContextMenuList()
            {
                RelativeSizeAxes = Axes.X;
                AutoSizeAxes = Axes.Y;
            }

            protected override BelleContextMenuItem CreateDrawable(MLMenuItem item)
            {
                return new BelleContextMenuItem(item);
            }
        }

        private readonly BelleContextMenuList list;

        /// <summary>
        /// Set at once by Open and Close, so callers can check it while the 200 ms fade is still
        /// running.
        /// </summary>
        public MenuState State { get; private set; }

        public BelleContextMenu()
        {
            Anchor = Anchor.TopLeft;
            AutoSizeAxes = Axes.Y;
            Width = 200;

            AddInternal(new BelleContextMenuBody());
            AddInternal(new Container
            {
                Padding = new MarginPadding(10),
                AutoSizeAxes = Axes.Y,
                RelativeSizeAxes = Axes.X,
                Child = list = new BelleContextMenuList(),
            });

            Alpha = 0;
            State = MenuState.Closed;
        }

        protected override void Update()
        {
            // The width has a floor of 180 text units, plus 20 to cover the 10-unit padding on
            // each side of the list. For example, a widest text of 150 gives Width 200, and one of
            // 240 gives 260.
            float maxWidth = 180;

            foreach (var item in list)
            {
                float w = item.TextContainer.DrawWidth;
                if (w > maxWidth)
                    maxWidth = w;
            }

            Width = maxWidth + 20;
        }

        /// <summary>
        /// Write-only; the list's items are replaced wholesale each time a new array is assigned.
        /// </summary>
        public IReadOnlyList<MLMenuItem> Items { set => list.ItemsList = value; }
        
        public void Open()
        {
            State = MenuState.Open;
            // Resets the selected value to 0 on every open, so a selection from an earlier opening
            // does not carry over.
            list.SelectedItem.Value = 0;
            this.FadeIn(200, Easing.OutQuint);
        }

        public void Close()
        {
            State = MenuState.Closed;
            this.FadeOut(200, Easing.None);
        }

        protected override bool OnMouseDown(MouseDownEvent e)
        {
            // prevent click from being handled by game beneath
            return true;
        }
    }
}
