/*
 * Directory-list entry for the parent directory, shown with a fixed label and a left chevron icon,
 * with its hidden-state hook sealed empty.
 */
using System.IO;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Graphics.Belle.Files;

public class BelleParentDirectory : BelleDirectoryItem
{
    public BelleParentDirectory(DirectoryInfo directory)
        : base(directory, "Go one level up")
    {
    }

    protected override IconUsage? Icon => FontAwesome.Solid.ChevronCircleLeft;

    protected sealed override void ApplyHiddenState()
    {
    }
}
