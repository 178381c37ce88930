/*
 * Lays out a list of log messages as a table. A bold header row sits on top, then the issue type
 * coloured by level, the class name, and the message text, which wraps in whatever width is left.
 * Rows are sorted by level, highest value first, then by type.
 */
using MahoLator.Game.Graphics.Belle;
using MahoTrans.Abstractions;
using osu.Framework.Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.Loader.Components
{
    public partial class LoadLogGrid : GridContainer
    {
        public LoadLogGrid(List<LogMsg> log)
        {
            RelativeSizeAxes = Axes.X;
            AutoSizeAxes = Axes.Y;
            // There is one row per message plus one for the header. The header has a fixed height
            // of 25, and every message row sizes itself to its wrapped text. An empty log still
            // shows the header.
            var rows = new Dimension[log.Count + 1];
            rows[0] = new Dimension(GridSizeMode.Absolute, 25);
            for (var i = 1; i < rows.Length; i++)
            {
                rows[i] = new Dimension(GridSizeMode.AutoSize);
            }
            RowDimensions = rows;
            // The first two columns shrink to their widest cell, and the distributed third column
            // takes the rest of the width so long messages wrap.
            ColumnDimensions =
            [
                new Dimension(GridSizeMode.AutoSize),
                new Dimension(GridSizeMode.AutoSize),
                new Dimension(GridSizeMode.Distributed),
            ];
            // The trailing double spaces act as column gaps, because the grid adds no spacing
            // between auto-sized columns. Prepend puts the header first, so it lands in the
            // 25-high row at index 0.
            Content = log.OrderByDescending(x => x.Level).ThenBy(x => x.Type).Select(m => (Drawable[])
            [
                new SpriteText
                {
                     Text = m.Type.GetDescription() + "  ",
                     Colour = m.Level.GetColor(),
                },
                new SpriteText
                {
                    Text = m.ClassName + "  ",
                },
                new TextFlowContainer
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Text = m.Message,
                },
            ]).Prepend([
                new SpriteText
                {
                    Text = "Issue type  ",
                    Font = BelleFonts.BoldNokiaSans,
                },
                new SpriteText
                {
                    Text = "Class name  ",
                    Font = BelleFonts.BoldNokiaSans,
                },
                new SpriteText
                {
                    Text = "Message",
                    Font = BelleFonts.BoldNokiaSans,
                },
            ]).ToArray();
        }
    }
}
