// Stand-in for the engine's icon font: each icon is a distinct private-use character (the glyphs are blank).
namespace osu.Framework.Graphics.Sprites;

public static class FontAwesome
{
    private static int next = 0xe000;

    /// <summary>
    /// Each call takes the next character from one shared counter, so the first icon gets 0xE001
    /// rather than 0xE000, since Increment returns the new value; the framework instead gives each
    /// icon its fixed Font Awesome code point.
    /// </summary>
    private static IconUsage get(string weight) => new((char)Interlocked.Increment(ref next), "FontAwesome", weight);

    public static class Solid
    {
        public static readonly IconUsage AngleDown = get("Solid"), ArrowLeft = get("Solid"), ArrowsAlt = get("Solid"), ArrowsAltV = get("Solid"), Award = get("Solid"), Backspace = get("Solid");
        public static readonly IconUsage Ban = get("Solid"), Bars = get("Solid"), Bell = get("Solid"), Bolt = get("Solid"), Bug = get("Solid"), Bullhorn = get("Solid");
        public static readonly IconUsage Camera = get("Solid"), Check = get("Solid"), CheckCircle = get("Solid"), ChevronCircleLeft = get("Solid"), ChevronDown = get("Solid"), ChevronLeft = get("Solid");
        public static readonly IconUsage ChevronRight = get("Solid"), ChevronUp = get("Solid"), Circle = get("Solid"), Clock = get("Solid"), Code = get("Solid"), CodeBranch = get("Solid");
        public static readonly IconUsage Cog = get("Solid"), Cogs = get("Solid"), CommentDots = get("Solid"), Database = get("Solid"), Directions = get("Solid"), DotCircle = get("Solid");
        public static readonly IconUsage Envelope = get("Solid"), ExchangeAlt = get("Solid"), ExclamationCircle = get("Solid"), ExclamationTriangle = get("Solid"), Expand = get("Solid"), FastForward = get("Solid");
        public static readonly IconUsage FileDownload = get("Solid"), Flag = get("Solid"), FolderOpen = get("Solid"), Forward = get("Solid"), Glasses = get("Solid"), IdCard = get("Solid");
        public static readonly IconUsage Infinity = get("Solid"), Info = get("Solid"), InfoCircle = get("Solid"), Keyboard = get("Solid"), LevelDownAlt = get("Solid"), LevelUpAlt = get("Solid");
        public static readonly IconUsage Link = get("Solid"), LongArrowAltRight = get("Solid"), Music = get("Solid"), Pause = get("Solid"), PauseCircle = get("Solid"), PencilAlt = get("Solid");
        public static readonly IconUsage Phone = get("Solid"), PhoneSlash = get("Solid"), Play = get("Solid"), PlayCircle = get("Solid"), Plus = get("Solid"), PlusCircle = get("Solid");
        public static readonly IconUsage PowerOff = get("Solid"), Question = get("Solid"), Random = get("Solid"), RedoAlt = get("Solid"), Scroll = get("Solid"), Search = get("Solid");
        public static readonly IconUsage SearchMinus = get("Solid"), SearchPlus = get("Solid"), Star = get("Solid"), Stop = get("Solid"), Terminal = get("Solid"), Times = get("Solid");
        public static readonly IconUsage TimesCircle = get("Solid"), TrashAlt = get("Solid"), UndoAlt = get("Solid"), Upload = get("Solid"), User = get("Solid"), Wifi = get("Solid");
    }

    /// <summary>
    /// Solid, Regular and Brands share that counter, so which characters a group receives depends
    /// on which class is initialized first.
    /// </summary>
    public static class Regular
    {
        public static readonly IconUsage Clone = get("Regular"), File = get("Regular"), FileArchive = get("Regular"), FileAudio = get("Regular"), FileImage = get("Regular"), FileVideo = get("Regular");
        public static readonly IconUsage Folder = get("Regular"), PauseCircle = get("Regular"), PlayCircle = get("Regular"), StopCircle = get("Regular"), TimesCircle = get("Regular");
    }

    public static class Brands
    {
        public static readonly IconUsage Github = get("Brands"), Java = get("Brands"), Telegram = get("Brands"), Windows = get("Brands");
    }
}
