using System.Reflection;

namespace MahoLator.Assets;

/// <summary>
/// Holder of the bundled art. The art is not available, so the program's own assembly carries
/// blank placeholders under the names the code asks for.
/// </summary>
public static class MahoLatorAssets
{
    public static Assembly ResourceAssembly => typeof(MahoLatorAssets).Assembly;
}
