/*
 * A tooltip that draws its text over the tooltip body, sized to the text plus 6 units of padding
 * on each side. It starts hidden at zero alpha. Show makes it appear at once, and Hide fades it
 * out while stretching it sideways.
 */
using MahoLator.Game.Graphics.Belle.Bodies;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Graphics.Belle;

public partial class BelleTooltip : CompositeDrawable, IHasText, ITooltip<LocalisableString>
{
    private readonly SpriteText text;

    public BelleTooltip()
    {
        Alpha = 0;
        AutoSizeAxes = Axes.Both;

        AddInternal(new BelleTooltipBody());
        AddInternal(new Container
        {
            Padding = new(6),
            AutoSizeAxes = Axes.Both,
            Child = text = new()
        });
    }

    public LocalisableString Text
    {
        get => text.Text;
        set => text.Text = value;
    }

    public void SetContent(LocalisableString content) => Text = content;
    public void Move(Vector2 pos) => Position = pos;

    public override void Show()
    {
        // Clearing transforms cancels an unfinished Hide, so its fade and stretch do not carry on
        // after the tooltip is shown again.
        ClearTransforms();
        Alpha = 1;
        Scale = new(1);
    }

    public override void Hide()
    {
        this.FadeOut(250, Easing.OutQuint);
        // While it fades over 250 ms, the tooltip widens to 1.1 times horizontally only.
        this.ScaleTo(new Vector2(1.1f, 1), 250);
    }
}
