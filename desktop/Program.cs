using osu.Framework;
using osu.Framework.Platform;

namespace MahoLator.Desktop;

public static class Program
{
    public static void Main(string[] args)
    {
        using GameHost host = Host.GetSuitableDesktopHost("MahoLator");
        // The launch argument is a file to import.
        host.Run(new DesktopGame(args.FirstOrDefault()));
    }
}
