/*
 * A full-width log row whose height follows its content. A 14px icon is placed directly on the
 * row, and any children added to the row go into an inner container indented 20px to the right of
 * the icon.
 */
using JetBrains.Annotations;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Panels.Log;

public partial class DrawableLogLine : Container
{
    protected override Container<Drawable> Content { get; }

    public DrawableLogLine(IconUsage icon)
    {
        RelativeSizeAxes = Axes.X;
        AutoSizeAxes = Axes.Y;

        AddInternal(new SpriteIcon
        {
            Icon = icon,
            Size = new Vector2(14),
            Y = 3
        });

        Content = new Container
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Padding = new MarginPadding { Left = 20 }
        };
        // AddInternal is used because Add on this class forwards into Content, so the content
        // container would otherwise end up inside itself.
        AddInternal(Content);
    }
}
