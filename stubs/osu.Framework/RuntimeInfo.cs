// Stand-in for the engine's RuntimeInfo: the operating system it runs on.
namespace osu.Framework;

public static class RuntimeInfo
{
    public enum Platform
    {
        Windows,
        Linux,
        macOS,
        iOS,
    }

    public static Platform OS { get; } =
        OperatingSystem.IsMacOS() ? Platform.macOS : OperatingSystem.IsWindows() ? Platform.Windows : Platform.Linux;

    public static bool IsApple => OS is Platform.macOS or Platform.iOS;
}
