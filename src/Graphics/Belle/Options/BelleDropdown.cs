/*
 * A selection control that shows the chosen item's text and opens a BelleDropdownMenu popover
 * listing the items. The Items setter keeps Current pointing at a member of the list. A scheduled
 * handler rewrites the label whenever the value changes. Menu rows are DropdownItem instances;
 * each resolves the open menu and hands its model back to it.
 */
using MahoLator.Game.Graphics.Belle.Bases;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Belle.Lists;
using MahoLator.Game.Graphics.Belle.Options.Dropdown;
using osu.Framework.Allocation;
using osu.Framework.Extensions;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Input.Events;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Belle.Options;

public partial class BelleDropdown<T> : BelleClickableBase,IHasBellePopover
{
    /// <summary>
    /// Hides the base member. The setter copies the sequence into an array and repairs Current: an
    /// empty list sets the default, a previously empty list selects the first item, and otherwise
    /// the value resets to the first item only when it is missing. Example: with B selected, new
    /// items [B, C] keep B, while [C, D] select C.
    /// </summary>
    public new IEnumerable<T> Items {
        get => items;
        set {
            // Captured before items is replaced, because the branch below depends on the old
            // length.
            var isEmpty = items.Length == 0;
            items = value.ToArray();

            if (items.Length == 0) {
                current.Value = default(T);
                return;
            }

            if (isEmpty) {
                current.Value = items.FirstOrDefault()!;
                return;
            }

            if (Array.IndexOf(items, current.Value) == -1) {
                current.Value = items.FirstOrDefault()!;
            }
        }
    }

    public Bindable<T> Current {
        get => current.Current;
        set => current.Current = value;
    }
    
    private T[] items = Array.Empty<T>();
    private readonly BindableWithCurrent<T> current = new(default(T)!);
    private readonly SpriteText text;
    private readonly BelleButtonBody arrowBody;
    public bool ExactMatchSearch;

    public BelleDropdown() {
        AddInternal(new BelleButtonBody());

        AddInternal(text = new SpriteText {
            Anchor = Anchor.CentreLeft,
            Origin = Anchor.CentreLeft,
            X = 5,
            Font = BelleFonts.LightNokiaSans
        });
        
        AddInternal(
            new BelleButtonBody {
                RelativeSizeAxes = Axes.None,
                Size = new(30f),
                Anchor = Anchor.CentreRight,
                Origin = Anchor.CentreRight,
                X = -5,
                Y = 5,
                Enabled = false
            }.Also(out arrowBody)
        );

        AddInternal(new SpriteIcon {
            Anchor = Anchor.CentreRight,
            Origin = Anchor.CentreRight,
            Size = new(16f),
            X = -12,
            Y = 12f,
            Icon = FontAwesome.Solid.AngleDown
        });

        Height = 40;
    }

    protected override void LoadComplete() {
        Body.Hide();
        
        base.LoadComplete();
        
        // The true argument runs the handler once at once, for the initial label. Schedule defers
        // the update, and it reads current.Value when it runs rather than the value carried by the
        // event.
        current.BindValueChanged(_ => Schedule(() => selectionChanged(current.Value)), true);
    }

    /// <summary>
    /// With no items there is nothing to choose, so no popover opens.
    /// </summary>
    protected override void SelectAction() {
        if (items.Length == 0)
            return;
        
        this.ShowPopover();
    }

    /// <summary>
    /// Gaining and losing focus call the arrow body's press and release methods.
    /// </summary>
    protected override void OnFocus(FocusEvent e) => arrowBody.OnPress();
    protected override void OnFocusLost(FocusLostEvent e) => arrowBody.OnRelease();

    private void selectionChanged(T newValue) {
        if (items.Length == 0) {
            text.Text = "";
            return;
        }

        // Throws when Current holds a value outside a non-empty item list, for example after a
        // bound bindable is set from outside.
        if (Array.IndexOf(items, newValue) == -1) {
            throw new InvalidOperationException("New value is not in the list of items.");
        }
        
        text.Text = GenerateItemText(newValue);
    }

    /// <summary>
    /// The cases are checked in order and the first match wins; a null item that reaches the last
    /// case yields the text null.
    /// </summary>
    public static LocalisableString GenerateItemText(T item) => item switch {
        MenuItem menuItem => menuItem.Text.Value,
        IHasText hasText => hasText.Text,
        Enum enumItem => enumItem.GetLocalisableDescription(),
        _ => item?.ToString() ?? "null"
    };
    
    public BellePopover GetPopover() => new BelleDropdownMenu<T>(this);


    public partial class DropdownItem : BelleListItem<T>
    {
        /// <summary>
        /// Resolution needs an ancestor that caches a BelleDropdownMenu&lt;T&gt;; without one the
        /// row cannot load.
        /// </summary>
        [Resolved]
        private BelleDropdownMenu<T> dropdown { get; set; } = null!;

        public DropdownItem(T model) : base(model) {
            Height = 30;
            
            AddInternal(new SpriteText {
                X = 10,
                Y = 5,
                Text = GenerateItemText(model)
            });
        }

        public override void SelectTriggered() => dropdown.Select(Model);
    }
}
