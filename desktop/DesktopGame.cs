using MahoLator.Game;

namespace MahoLator.Desktop;

/// <summary>
/// The game as the desktop start runs it: it adds what only this system provides.
/// </summary>
public class DesktopGame : MahoLatorGame
{
    private readonly IAssociationManager? associations = OperatingSystem.IsLinux() ? new LinuxAssociationManager() : null;

    public DesktopGame(string? pendingImport)
        : base(pendingImport)
    {
    }

    public override IAssociationManager? AssociationManager => associations;
}
