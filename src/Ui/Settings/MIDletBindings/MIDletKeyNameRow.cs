/*
 * Shows one editable row for a single key of a MIDlet keyboard layout: a dark badge with the key
 * number, a text field for the full description and one for the short name. The layout comes from
 * dependency injection. load copies the key's current names into two bindables, and LoadComplete
 * then writes each later edit back into layout.Keys as a new KeyDescription. An unlocked layout
 * also gets an icon picker, whose icons append their glyph to the short name, and a delete button.
 * A locked layout gets neither, and its fields are disabled instead.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Bases;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Fields;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Ui.Settings.MIDletBindings;

public partial class MIDletKeyNameRow : FillFlowContainer
{
	/// <summary>
	/// Width of the number badge, and the spacing between every cell of the row.
	/// </summary>
	public const int KEY_WIDTH = 70;
	public const int PADDING = 5;

	[Resolved]
	private MIDletKeyboardLayout layout { get; set; } = null!;

	private readonly Bindable<string> _fullName = new();
	private readonly Bindable<string> _shortName = new();
	public readonly int Key;

	public MIDletKeyNameRow(int key)
	{
		Key = key;
	}

	[BackgroundDependencyLoader]
	private void load()
	{
		_fullName.Value = layout.Keys[Key].FullName;
		// A missing short name is shown as an empty field so the placeholder appears.
		_shortName.Value = layout.Keys[Key].ShortName ?? string.Empty;

		AutoSizeAxes = Axes.X;
		Height = 28;
		Spacing = new Vector2(PADDING);
		Children =
		[
			new Container
			{
				Width = KEY_WIDTH,
				RelativeSizeAxes = Axes.Y,
				Masking = true,
				CornerRadius = 5,
				Children = new Drawable[]
				{
					new Box
					{
						RelativeSizeAxes = Axes.Both,
						Colour = new Colour4(30, 30, 30, 255),
					},
					new SpriteText
					{
						Anchor = Anchor.Centre,
						Origin = Anchor.Centre,
						Font = BelleFonts.WireframeDigits,
						Text = Key.ToString(),
					},
				},
			},
			new BelleTextField
			{
				Current = _fullName,
				Width = 190,
				Height = 28,
				PlaceholderText = "Full key description",
			},
			new BelleTextField
			{
				Current = _shortName,
				Width = 110,
				Height = 28,
				PlaceholderText = "Short name",
			},
		];

		// Locked layouts get no icon picker or delete button, so their keys can't be removed from
		// here.
		if (!layout.Locked)
		{
			Add(new IconsButton(this));
			Add(new BelleButton
			{
				Width = 40,
				RelativeSizeAxes = Axes.Y,
				Icon = FontAwesome.Solid.TrashAlt,
				Action = () =>
				{
					// Removes the key from the layout and its physical grid cells and then drops
					// this row, so neither the handlers above nor the keypads point at a missing entry.
					layout.Keys.Remove(Key);
					// A null physical layout makes this an empty loop; otherwise each grid is
					// scanned with dimension 0 as rows, and every cell holding this key is
					// cleared.
					foreach (var group in layout.PhysicalLayout ?? [])
						for (int y = 0; y < group.GetLength(0); y++)
							for (int x = 0; x < group.GetLength(1); x++)
								if (group[y, x] == Key)
									group[y, x] = null;
					Expire();
				},
			});
		}
	}

	protected override void LoadComplete()
	{
		base.LoadComplete();
		// Passing false keeps the handler from firing for the value copied in load, so just
		// showing the row never rewrites the layout.
		_fullName.BindValueChanged(e =>
		{
			// The entry is read again on each change so the other name keeps its latest value;
			// KeyDescription is replaced whole, never edited.
			var current = layout.Keys[Key];
			// A blank full name stores the default name instead, while the field itself keeps the
			// blank text; other input is stored trimmed.
			if (string.IsNullOrWhiteSpace(e.NewValue))
				layout.Keys[Key] = new KeyDescription(MIDletKeyboardLayout.GetDefaultName(Key), current.ShortName);
			else
				layout.Keys[Key] = new KeyDescription(e.NewValue.Trim(), current.ShortName);
		}, false);
		_shortName.BindValueChanged(e =>
		{
			var current = layout.Keys[Key];
			// A blank short name is stored as null, matching the fallback used when loading.
			if (string.IsNullOrWhiteSpace(e.NewValue))
				layout.Keys[Key] = new KeyDescription(current.FullName, null);
			else
				layout.Keys[Key] = new KeyDescription(current.FullName, e.NewValue.Trim());
		}, false);

		// Runs after the children have loaded; on an unlocked layout nothing changes.
		ScheduleAfterChildren(() =>
		{
			if (!layout.Locked)
				return;

			_fullName.Disabled = true;
			_shortName.Disabled = true;
		});
	}

	private partial class IconsButton(MIDletKeyNameRow row) : BelleButton, IHasBellePopover
	{
		public BellePopover GetPopover()
		{
			var p = new BellePopover();
			// 25 icons of 40 px in a 200 px square fit five to a row.
			p.Child = new FillFlowContainer<AppendableIcon>
			{
				Size = new Vector2(200),
				Children =
				[
					new AppendableIcon(row, FontAwesome.Solid.ChevronLeft),
					new AppendableIcon(row, FontAwesome.Solid.ChevronUp),
					new AppendableIcon(row, FontAwesome.Solid.ChevronDown),
					new AppendableIcon(row, FontAwesome.Solid.ChevronRight),
					new AppendableIcon(row, FontAwesome.Solid.ArrowsAlt),
					new AppendableIcon(row, FontAwesome.Solid.Bars),
					new AppendableIcon(row, FontAwesome.Solid.Phone),
					new AppendableIcon(row, FontAwesome.Solid.PhoneSlash),
					new AppendableIcon(row, FontAwesome.Solid.DotCircle),
					new AppendableIcon(row, FontAwesome.Solid.Bolt),
					new AppendableIcon(row, FontAwesome.Solid.Check),
					new AppendableIcon(row, FontAwesome.Solid.Times),
					new AppendableIcon(row, FontAwesome.Solid.Play),
					new AppendableIcon(row, FontAwesome.Solid.Pause),
					new AppendableIcon(row, FontAwesome.Solid.PowerOff),
					new AppendableIcon(row, FontAwesome.Solid.Search),
					new AppendableIcon(row, FontAwesome.Solid.PencilAlt),
					new AppendableIcon(row, FontAwesome.Solid.Star),
					new AppendableIcon(row, FontAwesome.Solid.UndoAlt),
					new AppendableIcon(row, FontAwesome.Solid.RedoAlt),
					new AppendableIcon(row, FontAwesome.Solid.Plus),
					new AppendableIcon(row, FontAwesome.Solid.Info),
					new AppendableIcon(row, FontAwesome.Solid.Infinity),
					new AppendableIcon(row, FontAwesome.Solid.Backspace),
					new AppendableIcon(row, FontAwesome.Solid.Bell),
				],
			};
			return p;
		}
	}

	private partial class AppendableIcon : BelleClickableBase
	{
		private readonly MIDletKeyNameRow _row;
		private readonly IconUsage _icon;

		public AppendableIcon(MIDletKeyNameRow row, IconUsage icon)
		{
			_row = row;
			_icon = icon;
			Size = new Vector2(40);
			AddInternal(new SpriteIcon
			{
				Size = new Vector2(30),
				Position = new Vector2(5),
				Icon = icon,
			});
		}

		/// <summary>
		/// Appends the icon's glyph character. The change passes through the short name handler,
		/// which trims it and saves it into the layout.
		/// </summary>
		protected override void SelectAction() => _row._shortName.Value += _icon.Icon;
	}
}
