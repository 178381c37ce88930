/*
 * Parameterless Install and Uninstall operations that return no result.
 */
namespace MahoLator.Game;

public interface IAssociationManager
{
    void Install();

    void Uninstall();
}
