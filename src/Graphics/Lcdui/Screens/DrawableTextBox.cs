using MahoLator.Game.EventsV2;
using MahoLator.Game.Graphics.Belle.Fields;
using MahoLator.Game.Models;
using MahoTrans.Runtime;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace MahoLator.Game.Graphics.Lcdui.Screens;

/// <summary>
/// Editor of an LCDUI text box. Text typed by the user goes to the router, text set by the MIDlet
/// arrives through UpdateText.
/// </summary>
public partial class DrawableTextBox : DrawableDisplayable
{
    public readonly Bindable<int> CaretPosition = new(0);
    public readonly Bindable<int> MaxLength = new(0);

    private readonly BelleTextField field = new()
    {
        RelativeSizeAxes = Axes.X,
        HandleEnterButton = true,
    };

    /// <summary>
    /// Set while the MIDlet's text is put into the field, so it is not sent back as typed.
    /// </summary>
    private bool updating;

    [Resolved]
    private EventRouterV2 router { get; set; } = null!;

    public DrawableTextBox(Reference javaModel) : base(javaModel)
    {
    }

    [BackgroundDependencyLoader]
    private void load(RuntimeMIDletInfo midlet)
    {
        AddInternal(new Container
        {
            RelativeSizeAxes = Axes.Both,
            Padding = new MarginPadding { Bottom = midlet.SoftKeysPanelHeight.Value, Horizontal = 5, Top = 5 },
            Child = field,
        });
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        // A limit of 0 or less means none.
        MaxLength.BindValueChanged(e => Schedule(() => field.LengthLimit = e.NewValue > 0 ? e.NewValue : null), true);
        field.Current.BindValueChanged(e =>
        {
            CaretPosition.Value = e.NewValue.Length;
            if (!updating)
                router.TextChange(JavaModel, e.NewValue);
        });
    }

    /// <summary>
    /// May be called from any thread; the caret goes to the end of the text.
    /// </summary>
    public void UpdateText(string text)
    {
        Schedule(() =>
        {
            updating = true;
            field.Text = text;
            updating = false;
        });
    }
}
