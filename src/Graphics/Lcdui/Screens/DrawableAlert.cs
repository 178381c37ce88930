/*
 * Displays an alert as a type icon beside wrapped text, inside a vertical scroll area that stops
 * short of the soft-key panel. Changes to the AlertType and Text bindables are scheduled onto the
 * drawable, so the icon and text follow later assignments.
 */
using javax.microedition.lcdui;
using MahoLator.Game.Models;
using MahoTrans.Runtime;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Graphics.Lcdui.Screens;

public partial class DrawableAlert : DrawableDisplayable
{
    private readonly SpriteIcon icon;
    private readonly TextFlowContainer textFlow;

    public readonly Bindable<AlertTypeEnum> AlertType;
    public readonly Bindable<string> Text;

    public DrawableAlert(Reference javaModel) : base(javaModel)
    {
        // The 40-unit icon fits in the 50-unit left padding of the text container, leaving 10
        // units between icon and text.
        icon = new SpriteIcon
        {
            Size = new Vector2(40),
            Y = 5
        };

        textFlow = new TextFlowContainer
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y
        };

        // Until set, the alert shows the plain circle icon and no text.
        AlertType = new Bindable<AlertTypeEnum>(AlertTypeEnum.None);
        Text = new Bindable<string>(string.Empty);
    }

    [BackgroundDependencyLoader]
    private void load(RuntimeMIDletInfo midlet)
    {
        // Bottom padding equal to the soft-keys panel height keeps the scroll area clear of the
        // command bar, which DrawableScreenMenu sizes from the same value.
        AddInternal(new Container
        {
            Padding = new MarginPadding
            {
                Bottom = midlet.SoftKeysPanelHeight.Value,
            },
            RelativeSizeAxes = Axes.Both,
            Child = new MLScrollContainer(scrollDirection: osu.Framework.Graphics.Direction.Vertical)
            {
                RelativeSizeAxes = Axes.Both,
                Child = new Container
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,

                    Padding = new MarginPadding(5),

                    Children = new Drawable[]
                    {
                        icon,
                        new Container
                        {
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Padding = new MarginPadding { Left = 50 },
                            Child = textFlow
                        }
                    }
                }
            }
        });
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        // Passing true applies the current values at once, and Schedule runs the icon and text
        // changes on this drawable's update rather than inside the setter's call.
        AlertType.BindValueChanged(e => Schedule(setIcon, e.NewValue), true);
        Text.BindValueChanged(e => Schedule(setText, e.NewValue), true);
    }

    private void setIcon(AlertTypeEnum type)
    {
        // Each defined alert type has an icon; a value outside the enum throws
        // ArgumentOutOfRangeException.
        icon.Icon = type switch
        {
            AlertTypeEnum.None => FontAwesome.Solid.Circle,
            AlertTypeEnum.Alarm => FontAwesome.Solid.Clock,
            AlertTypeEnum.Confirmation => FontAwesome.Solid.CheckCircle,
            AlertTypeEnum.Error => FontAwesome.Solid.TimesCircle,
            AlertTypeEnum.Info => FontAwesome.Solid.InfoCircle,
            AlertTypeEnum.Warning => FontAwesome.Solid.ExclamationCircle,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }

    private void setText(string text)
    {
        textFlow.Text = text;
    }
}
