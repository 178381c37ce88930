using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Belle.Files;

/// <summary>
/// The path above the listing: the computer, then each folder from the root down, each one a link
/// to that folder.
/// </summary>
public partial class BelleDirectorySelectorBreadcrumbDisplay : DirectorySelectorBreadcrumbDisplay
{
    protected override DirectorySelectorDirectory CreateRootDirectoryItem() => new BreadcrumbItem(null, "Computer");

    protected override DirectorySelectorDirectory CreateDirectoryItem(DirectoryInfo directory, LocalisableString? displayName = null)
        => new BreadcrumbItem(directory, displayName?.ToString());

    private partial class BreadcrumbItem : DirectorySelectorDirectory
    {
        public BreadcrumbItem(DirectoryInfo? directory, string? displayName)
            : base(directory, displayName)
        {
        }

        /// <summary>
        /// The chevron before each folder stands for the separator between it and its parent.
        /// </summary>
        protected override IconUsage? Icon => Directory == null ? FontAwesome.Solid.Database : FontAwesome.Solid.ChevronRight;

        protected override SpriteText CreateSpriteText() => new SpriteText
        {
            Font = BelleFonts.LightNokiaSans,
        };
    }
}
