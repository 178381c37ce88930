/*
 * A centred progress panel half as wide as its parent, stacked top to bottom: a spinner, a task
 * caption, and a rounded progress bar with a label on top. Callers change only the two texts and a
 * fill fraction; the layout is built once in the constructor.
 */
using MahoLator.Game.Graphics.Belle;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics
{
    public partial class ProgressDisplay : FillFlowContainer
    {
        private readonly SpriteText task;
        private readonly Box progressBar;
        private readonly SpriteText progressText;

        public LocalisableString TaskText
        {
            get => task.Text;
            set => task.Text = value;
        }

        public LocalisableString ProgressText
        {
            get => progressText.Text;
            set => progressText.Text = value;
        }

        /// <summary>
        /// The bar's width is relative to the track, so 0 is empty, 1 is full and 0.25 fills a
        /// quarter; values are not clamped.
        /// </summary>
        public float Progress
        {
            get => progressBar.Width;
            set => progressBar.Width = value;
        }

        public ProgressDisplay()
        {
            // Height follows the children: 100 + 50 + 20 + 10 + 20 gives 200 in total.
            AutoSizeAxes = Axes.Y;
            RelativeSizeAxes = Axes.X;
            Width = 0.5f;
            Direction = FillDirection.Vertical;
            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;
            Children = new Container[]
            {
                new Container
                {
                    RelativeSizeAxes = Axes.X,
                    Height = 100,
                    Child = new BelleLoadingSpinner(),
                    Margin = new MarginPadding { Bottom = 50 }
                },
                new Container
                {
                    RelativeSizeAxes = Axes.X,
                    Height = 20,
                    Child = task = new SpriteText
                    {
                        Anchor = Anchor.Centre,
                        Origin = Anchor.Centre
                    },
                    Margin = new MarginPadding { Bottom = 10 }
                },
                new CircularContainer
                {
                    RelativeSizeAxes = Axes.X,
                    Height = 20,
                    Masking = true,
                    Children = new Drawable[]
                    {
                        new Box
                        {
                            // Dark grey track under the fill, visible wherever the bar has not
                            // reached.
                            Colour = new osu.Framework.Graphics.Colour4(50, 50, 50, 255),
                            RelativeSizeAxes = Axes.Both,
                        },
                        progressBar = new Box
                        {
                            RelativeSizeAxes = Axes.Both,
                            Colour = BelleColors.Selection,
                            Width = 0
                        },
                        progressText = new SpriteText
                        {
                            Anchor = Anchor.Centre,
                            Origin = Anchor.Centre
                        }
                    }
                },
            };
        }
    }
}
