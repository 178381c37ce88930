namespace MahoLator.Resources;

/// <summary>
/// Marks the assembly that carries the bundled resources.
/// </summary>
public static class MahoLatorResources
{
}
