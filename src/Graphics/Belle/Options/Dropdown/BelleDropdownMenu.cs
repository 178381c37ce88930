/*
 * A popover for a dropdown, with a search field above a scrollable list of the dropdown's items.
 * Once loaded, the list shows every item with the current value selected, the search field takes
 * focus, and each change to the search text refilters the list. An item passes only if every
 * space-separated term matches its display text. A term matches either as a case-insensitive
 * substring or, when ExactMatchSearch is false, as case-insensitive characters appearing in order.
 * Select writes the value back to the dropdown and hides the popover, and hiding returns focus to
 * the dropdown.
 */
using System;
using System.Collections.Generic;
using MahoLator.Game.Graphics.Belle.Fields;
using MahoLator.Game.Graphics.Lists;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.UserInterface;
using osuTK;

namespace MahoLator.Game.Graphics.Belle.Options.Dropdown
{
    [Cached]
    internal partial class BelleDropdownMenu<T> : BellePopover
    {
        private readonly BelleDropdown<T> dropdown;
        private readonly DropdownList<T> list;
        private readonly BelleTextField field;
        /// <summary>
        /// Starts null and is bound to the field's Current, so typing updates it and triggers
        /// filtering.
        /// </summary>
        private readonly Bindable<string?> searchText = new Bindable<string?>(null);

        public BelleDropdownMenu(BelleDropdown<T> d)
        {
            dropdown = d;

            Add(new FillFlowContainer
            {
                Width = dropdown.DrawWidth,
                AutoSizeAxes = Axes.Y,
                Spacing = new Vector2(0, 5),
                Children = new Drawable[]
                {
                    field = new BelleTextField
                    {
                        PlaceholderText = "type to search...",
                        RelativeSizeAxes = Axes.X,
                        Current =
                        {
                            BindTarget = searchText,
                        },
                    },
                    new MLScrollContainer(Direction.Vertical)
                    {
                        RelativeSizeAxes = Axes.X,
                        Height = 300,
                        Child = list = new DropdownList<T>(),
                    }
                },
            });
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            // The first fill runs before the handler is attached, with null, so the list starts
            // with every item and the current value selected.
            performFilter(null);

            searchText.ValueChanged += e => performFilter(e.NewValue);
            // The focus change waits until children have updated, so the field is in place when it
            // receives focus.
            ScheduleAfterChildren(() => GetContainingInputManager().ChangeFocus(field));
        }

        public override void Hide()
        {
            // The null-conditional call tolerates a popover with no containing input manager at
            // the moment of hiding.
            GetContainingInputManager()?.ChangeFocus(dropdown);
            base.Hide();
        }

        private void performFilter(string? text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                list.ItemsList = dropdown.Items;
                list.Select(dropdown.Current.Value);
            }
            else
            {
                // Empty entries are dropped, so "a  b" gives the two terms a and b, and a blank
                // query never reaches this branch.
                var searchTerms = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var results = new List<T>();

                foreach (var item in dropdown.Items)
                {
                    // Terms are tested against the same text the dropdown displays for each item.
                    string graphicalText = BelleDropdown<T>.GenerateItemText(item).ToString();
                    bool match = true;

                    foreach (string str in searchTerms)
                    {
                        if (!checkTerm(graphicalText, str))
                        {
                            match = false;
                            break;
                        }
                    }

                    if (match)
                        results.Add(item);
                }

                // Filtered results are shown without selecting the current value.
                list.ItemsList = results;
            }
        }

        public void Select(T item)
        {
            dropdown.Current.Value = item;
            this.HideBellePopover();
        }

        private bool checkTerm(string haystack, string needle)
        {
            if (dropdown.ExactMatchSearch)
            {
                return haystack.Contains(needle, StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                // Each character is searched for only after the previous hit, so "dp" matches
                // "Dropdown" (d at 0, then p at 3), while "pr" fails because no r follows index 3.
                int pos = 0;
                foreach (char c in needle)
                {
                    int index = System.Globalization.CultureInfo.InvariantCulture.CompareInfo.IndexOf(haystack, c, pos,
                        System.Globalization.CompareOptions.OrdinalIgnoreCase);
                    if (index < 0)
                        return false;
                    pos = index + 1;
                }

                return true;
            }
        }
    }
}
