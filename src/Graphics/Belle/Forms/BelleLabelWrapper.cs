/*
 * Wraps a control with a label row above it: a small ellipse at the left edge, then bold white
 * flowing text indented 20 units past it. The control sits below the row, with 2 units of vertical
 * spacing between them. Children added to the wrapper go into the inner Content container, so the
 * dot and label stay internal. The wrapper spans its parent's width and grows in height with its
 * contents, and the non-generic class accepts any Drawable.
 */
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Graphics.Belle.Forms;

/// <summary>
/// <see cref="BelleLabelWrapper{T}"/> for any drawable control.
/// </summary>
public partial class BelleLabelWrapper : BelleLabelWrapper<Drawable>
{
}

/// <summary>
/// Wrapper for a drawable control, providing text (if needed) and adding a dot on the left side.
/// </summary>
/// <typeparam name="T">Control type.</typeparam>
public partial class BelleLabelWrapper<T> : Container<T>, ILabelWrapper where T : Drawable
{
    private readonly TextFlowContainer label;

    protected override Container<T> Content { get; }

    public BelleLabelWrapper()
    {
        AutoSizeAxes = Axes.Y;
        RelativeSizeAxes = Axes.X;

        AddInternal(new FillFlowContainer
        {
            Direction = FillDirection.Vertical,
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Spacing = new Vector2(2),
            Children = new Drawable[]
            {
                new Container
                {
                    // The row's height comes only from the label text, since the dot has zero
                    // size. With an empty label the height is zero, so masking clips the dot away
                    // as well.
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Masking = true,
                    Children = new Drawable[]
                    {
                        new Dot(),
                        new Container
                        {
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Padding = new MarginPadding { Left = 20 },
                            Child = label = new TextFlowContainer(x => x.Font = BelleFonts.BoldNokiaSans)
                            {
                                Colour = Colour4.White,
                                RelativeSizeAxes = Axes.X,
                                AutoSizeAxes = Axes.Y,
                            },
                        },
                    },
                },
                Content = new Container<T>
                {
                    AutoSizeAxes = Axes.Y,
                    RelativeSizeAxes = Axes.X,
                },
            },
        });
    }

    /// <summary>
    /// This property is write-only. Setting it replaces the flowing label's text, which wraps
    /// within the width left after the 20-unit indent.
    /// </summary>
    public LocalisableString Label { set => label.Text = value; }

    /// <summary>
    /// Circle in the center of the left side.
    /// </summary>
    private partial class Dot : CompositeDrawable
    {
        public Dot()
        {
            // Zero size keeps the dot from adding to the row's auto-sized height; the visible
            // circle is offset and drawn beyond these bounds.
            Size = new Vector2(0f);

            InternalChild = new Circle
            {
                Size = new Vector2(8f, 4f),
                Y = 8,
                X = 6,
            };
        }

        /// <summary>
        /// The draw quad is taken from the circle, so masking checks see the circle's real screen
        /// area instead of an empty one.
        /// </summary>
        public override osu.Framework.Graphics.Primitives.Quad ScreenSpaceDrawQuad => InternalChild.ScreenSpaceDrawQuad;
    }
}
