using System.IO.Compression;
using System.Text;
using osu.Framework.Platform;
using Xunit;

// Runs use real time on the JVM and loader threads, so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MahoLator.Game.Tests;

/// <summary>
/// The whole program on a headless host with a storage folder of its own, driven by the console commands.
/// </summary>
public sealed class AppHarness : IDisposable
{
    public readonly string Dir = Directory.CreateTempSubdirectory("ml-app").FullName;
    public readonly GameHost Host;
    public readonly MahoLatorGame Game;
    public readonly ConsoleCommandInterpreter Console;
    public readonly StringWriter Output = new();

    /// <param name="host">A host of another kind; the headless one, by default, keeps its data under <see cref="Dir"/>.</param>
    public AppHarness(string? pendingImport = null, MahoLatorGame? game = null, GameHost? host = null)
    {
        Host = host ?? new HeadlessGameHost("app", Path.Combine(Dir, "data"));
        Host.Output = Output;
        Game = game ?? new MahoLatorGame(pendingImport);
        Host.SetUp(Game);
        Console = new ConsoleCommandInterpreter(Host, Output);
        Run("wait 100");
    }

    /// <summary>Runs the commands, then returns what <c>dump</c> shows.</summary>
    public string Run(params string[] commands)
    {
        foreach (string c in commands)
            Console.Execute(c);
        return Console.Dump();
    }

    /// <summary>Writes a JAR: a manifest with the given lines and an empty entry for each class name.</summary>
    public string MakeJar(string fileName, string manifest, params string[] classes)
    {
        string path = Path.Combine(Dir, fileName);
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        using (var w = new StreamWriter(zip.CreateEntry("META-INF/MANIFEST.MF").Open(), new UTF8Encoding(false)))
            w.Write("Manifest-Version: 1.0\r\n" + manifest.Replace("\n", "\r\n") + "\r\n");
        foreach (string c in classes)
            zip.CreateEntry(c.Replace('.', '/') + ".class").Open().Write([0xCA, 0xFE, 0xBA, 0xBE]);
        return path;
    }

    public void Dispose()
    {
        Host.Dispose();
        Directory.Delete(Dir, true);
    }
}
