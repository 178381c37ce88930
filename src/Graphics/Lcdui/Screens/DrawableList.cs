/*
 * Shows an LCDUI choice list in one of three modes chosen at construction. Exclusive mode uses
 * radio buttons and multiple mode uses check boxes, both inside a navigable form. Implicit mode
 * uses a navigable list whose activation runs ImplicitSelectCommand. RefreshItems compares
 * incoming items with the stored ones and schedules either a selection-only update or a full
 * rebuild. Changes go back through the event router: exclusive ones through the cached
 * exclusiveSelected bindable, check box ones as a full flag map, and implicit ones as an index.
 * blockSelectionEvent mutes the implicit handler while code sets the selection.
 */
using System;
using System.Linq;
using javax.microedition.lcdui;
using MahoLator.Game.EventsV2;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Lists;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Models;
using MahoTrans.Runtime;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;

namespace MahoLator.Game.Graphics.Lcdui.Screens;

public class DrawableList : DrawableDisplayable, IHasImplicitSelect
{
    /// <summary>
    /// Items compare by Text only; RefreshItems relies on this to decide whether a rebuild is
    /// needed.
    /// </summary>
    public struct ListItem : IEquatable<ListItem>
    {
        public string Text;

        public bool Equals(ListItem other)
        {
            return Text == other.Text;
        }

        public override bool Equals(object? obj)
        {
            return obj is ListItem other && Equals(other);
        }

        public override int GetHashCode()
        {
            return Text.GetHashCode();
        }

        public static bool operator ==(ListItem left, ListItem right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ListItem left, ListItem right)
        {
            return !left.Equals(right);
        }

        public ListItem(string text)
        {
            Text = text;
        }
    }

    /// <summary>
    /// Every row calls the same onSelect callback when activated. The list fills its width and
    /// grows to its content height.
    /// </summary>
    public class ImplicitListList : NavigableList<ListItem, BelleBasicListItem<ListItem>>
    {
        private readonly Action onSelect;

        public ImplicitListList(Action onSelect)
        {
            this.onSelect = onSelect;

            RelativeSizeAxes = Axes.X;
            AutoSizeAxes = Axes.Y;
        }

        protected override BelleBasicListItem<ListItem> CreateDrawable(ListItem item)
        {
            return new BelleBasicListItem<ListItem>(item, item.Text, onSelect);
        }
    }

    private readonly ChoiceType type;
    private readonly Drawable listDrawable;
    /// <summary>
    /// Set around code-driven changes to the implicit selection so that onImplicitSelectionChange
    /// does not report them to the router.
    /// </summary>
    private bool blockSelectionEvent = false;
    /// <summary>
    /// These casts hold only for the matching mode: implicitListDrawable for IMPLICIT, formDrawable
    /// for EXCLUSIVE and MULTIPLE.
    /// </summary>
    private ImplicitListList implicitListDrawable => (ImplicitListList)listDrawable;
    private NavigableForm formDrawable => (NavigableForm)listDrawable;

    [Resolved]
    private EventRouterV2 router { get; set; } = null!;

    /// <summary>
    /// Selected radio index in EXCLUSIVE mode. Once LoadComplete has subscribed, each change of its
    /// value is sent to the router.
    /// </summary>
    [Cached]
    private readonly Bindable<int> exclusiveSelected = new Bindable<int>();

    public MLCommand? ImplicitSelectCommand { get; set; }

    public DrawableList(Reference javaModel, ChoiceType type) : base(javaModel)
    {
        this.type = type;

        switch (type)
        {
            case ChoiceType.EXCLUSIVE:
            case ChoiceType.MULTIPLE:
                listDrawable = new NavigableForm();
                break;

            case ChoiceType.IMPLICIT:
                // Activation does nothing until an ImplicitSelectCommand has been assigned.
                var implicitListDrawable = new ImplicitListList(() =>
                {
                    if (ImplicitSelectCommand is not null)
                        router.LcduiCommand(JavaModel, ImplicitSelectCommand.Model);
                });
                implicitListDrawable.SelectedItem.ValueChanged += onImplicitSelectionChange;
                listDrawable = implicitListDrawable;
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }

        AddInternal(new MLScrollContainer(osu.Framework.Graphics.Direction.Vertical)
        {
            RelativeSizeAxes = Axes.Both,
            Child = listDrawable
        });
    }

    /// <summary>
    /// Two overloads: an index for single selection, or one flag per item for multiple selection.
    /// </summary>
    public void SendSelectEvent(int index) => router.ChoiceSingleSelect(JavaModel, index);
    public void SendSelectEvent(bool[] map) => router.ChoiceMultipleSelect(JavaModel, map);

    protected override void LoadComplete()
    {
        base.LoadComplete();

        // Values set before this subscription are not reported.
        exclusiveSelected.ValueChanged += e => SendSelectEvent(e.NewValue);
    }

    /// <summary>
    /// Last item array passed to RefreshItems, used to detect content changes.
    /// </summary>
    private ListItem[] storedItems = Array.Empty<ListItem>();

    public void RefreshItems(ListItem[]? items, int selectedIndex, bool[] flags)
    {
        items ??= Array.Empty<ListItem>();

        bool itemsValid = true;

        // With stored [A, B] and incoming [A, C], index 1 differs, so the list is rebuilt.
        // Identical texts only move the selection.
        if (storedItems.Length != items.Length)
            itemsValid = false;
        else
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (!items[i].Equals(storedItems[i]))
                {
                    itemsValid = false;
                    break;
                }
            }
        }

        // Stored immediately rather than inside the scheduled callback, so the next call compares
        // against these items even before this one is applied.
        storedItems = items;

        Schedule(() =>
        {
            if (itemsValid)
                refreshSelection(selectedIndex, flags);
            else
                refreshItems(items, selectedIndex, flags);
        });
    }

    private void refreshSelection(int index, bool[] flags)
    {
        switch (type)
        {
            case ChoiceType.EXCLUSIVE:
                exclusiveSelected.Value = index;
                break;

            case ChoiceType.MULTIPLE:
                // flags must have an entry for every check box, since each index i is read.
                for (int i = 0; i < formDrawable.Count; i++)
                    ((BelleCheckBox)formDrawable[i]).Current.Value = flags[i];
                break;

            case ChoiceType.IMPLICIT:
                blockSelectionEvent = true;
                implicitListDrawable.SelectedItem.Value = index;
                blockSelectionEvent = false;
                break;

            default:
                throw new ArgumentException();
        }
    }

    private void refreshItems(ListItem[] items, int index, bool[] flags)
    {
        switch (type)
        {
            case ChoiceType.EXCLUSIVE:
                formDrawable.Clear();
                for (int i = 0; i < items.Length; i++)
                {
                    formDrawable.Add(new BelleRadioButton<int>(i)
                    {
                        Text = items[i].Text,
                        RelativeSizeAxes = Axes.X,
                    });
                }
                // HACK: Delay to prevent queingup event sent by reinitializing
                ScheduleAfterChildren(setSelectedExclusive, index);
                break;

            case ChoiceType.MULTIPLE:
                formDrawable.Clear();
                for (int i = 0; i < items.Length; i++)
                {
                    var checkBox = new BelleCheckBox
                    {
                        Text = items[i].Text,
                        RelativeSizeAxes = Axes.X,
                        Current =
                        {
                            Value = flags[i]
                        }
                    };
                    // Every box shares this handler, which sends the state of all boxes, not just
                    // the one that changed.
                    checkBox.Current.ValueChanged += onMultipleSelectionChange;
                    formDrawable.Add(checkBox);
                }
                break;

            case ChoiceType.IMPLICIT:
                // Replacing ItemsList and setting the selection are muted, so the rebuild is not
                // reported as a user selection.
                blockSelectionEvent = true;
                implicitListDrawable.ItemsList = items;
                implicitListDrawable.SelectedItem.Value = index;
                blockSelectionEvent = false;
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(items), "Invalid choice type.");
        }
    }

    /// <summary>
    /// Sets the bindable and moves focus to the radio button at that index.
    /// </summary>
    private void setSelectedExclusive(int x)
    {
        exclusiveSelected.Value = x;
        formDrawable.SetFocus(x);
    }

    private void onImplicitSelectionChange(ValueChangedEvent<int> e)
    {
        if (blockSelectionEvent)
            return;

        SendSelectEvent(e.NewValue);
    }

    /// <summary>
    /// Builds the map in form order, so flag i belongs to item i.
    /// </summary>
    private void onMultipleSelectionChange(ValueChangedEvent<bool> e)
    {
        SendSelectEvent(formDrawable.Select(x => ((BelleCheckBox)x).Current.Value).ToArray());
    }
}
