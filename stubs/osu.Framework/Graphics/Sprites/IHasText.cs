// Stand-in for osu!framework's text and tooltip interfaces; the console's dump and click read them.
using osu.Framework.Localisation;

namespace osu.Framework.Graphics.Sprites
{
    public interface IHasText
    {
        LocalisableString Text { get; set; }
    }
}

namespace osu.Framework.Graphics.Cursor
{
    public interface IHasTooltip
    {
        LocalisableString TooltipText { get; }
    }
}
