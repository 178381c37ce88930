/*
 * Tests the MIDlet manager directly and through the app. It imports JARs written to a temp
 * directory and lists them after a reload. It recognises a known JAR by hash at a new path and
 * refuses JARs lacking MIDlets or their class. It downloads a pasted link from a local HTTP
 * server. It also checks that a detached run copy of an entry's settings is independent, and that
 * captured replay settings apply only to the same hash on a deterministic clock.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MahoLator.Game.IO;
using MahoLator.Game.Models;
using MahoTrans.Loader;
using MahoTrans.ToolkitImpls.Stub;
using osu.Framework.Allocation;
using osu.Framework.Platform;
using Xunit;

namespace MahoLator.Game.Tests;

public class LibraryTests : IDisposable
{
    private readonly string dir = Directory.CreateTempSubdirectory("ml-library").FullName;
    private readonly GameHost host;

    /// <summary>
    /// The host's storage sits in a data subfolder, so the JARs written straight into dir lie
    /// outside it.
    /// </summary>
    public LibraryTests() => host = new HeadlessGameHost("library", Path.Combine(dir, "data"));

    public void Dispose()
    {
        host.Dispose();
        Directory.Delete(dir, true);
    }

    [Fact]
    public void ImportedJarIsListedAfterRestart()
    {
        var jar = writeJar("game.jar", "MIDlet-1: Snake, /icon.png, com.example.Snake", "com/example/Snake.class");
        var midlets = manager();
        // Import returns the setups made for the JAR, together with whether the JAR was new to the
        // library.
        var (setups, first) = midlets.Import(new ClassLoader(new StubLogger()), jar);
        Assert.True(first);
        // Only the width is changed, to show that an edited setting survives SaveList and a
        // reload.
        setups[0].ScreenWidth.Value = 176;
        midlets.SaveList();

        var reloaded = manager().MIDletsList.Single();
        Assert.Equal("Snake", reloaded.MIDletName);
        Assert.Equal("Nokia", reloaded.Vendor);
        Assert.Equal("com.example.Snake", reloaded.MIDletClass);
        Assert.Equal(setups[0].JarSHA1, reloaded.JarSHA1);
        Assert.Equal(jar, reloaded.JarPath);
        Assert.Equal("Snake", reloaded.DisplayableName.Value);
        Assert.Equal(176, reloaded.ScreenWidth.Value);
    }

    [Fact]
    public void DroppedJarIsSetUpAndListed()
    {
        using var app = new AppHarness();
        var jar = app.MakeJar("snake.jar", "MIDlet-Vendor: Nokia\nMIDlet-1: Snake, , com.example.Snake", "com.example.Snake");
        // This JAR lacks a MIDlet-1 line and so declares no MIDlets.
        var broken = app.MakeJar("broken.jar", "MIDlet-Vendor: Nokia", "com.example.Snake");

        Assert.Contains("MIDletSetupScreen", app.Run($"drop {jar}", "wait 300"));
        Assert.Contains("Snake", app.Run("key Escape", "wait 300"));
        Assert.Contains("This JAR package declares no MIDlets.", app.Run($"drop {broken}", "wait 300"));
    }

    [Fact]
    public void PastedJarLinkIsDownloadedThenImported()
    {
        using var app = new AppHarness();
        var jar = File.ReadAllBytes(app.MakeJar("snake.jar", "MIDlet-Vendor: Nokia\nMIDlet-1: Snake, , com.example.Snake", "com.example.Snake"));
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // Binding port 0 lets the OS pick a free port. The port is read and then released so the
        // HTTP listener can take it.
        listener.Stop();
        using var server = new HttpListener { Prefixes = { $"http://127.0.0.1:{port}/" } };
        server.Start();
        // Answers a single request with the JAR bytes and a matching content length.
        server.GetContextAsync().ContinueWith(t =>
        {
            t.Result.Response.ContentLength64 = jar.Length;
            t.Result.Response.OutputStream.Write(jar);
            t.Result.Response.Close();
        });

        string dump = app.Run($"clip http://127.0.0.1:{port}/snake.jar", "key Control+V");
        // Polls up to 50 times, 100 ms apart, until the download and import reach the setup
        // screen.
        for (int i = 0; i < 50 && !dump.Contains("MIDletSetupScreen"); i++)
        {
            Thread.Sleep(100);
            dump = app.Run("wait 100");
        }

        Assert.Contains("MIDletSetupScreen", dump);
        // The download is stored under data/downloads with the file name from the URL.
        Assert.True(File.Exists(Path.Combine(app.Dir, "data", "downloads", "snake.jar")));
    }

    [Fact]
    public void KnownJarIsNotAddedTwiceButFollowsItsNewPath()
    {
        var jar = writeJar("game.jar", "MIDlet-1: Snake, , com.example.Snake", "com/example/Snake.class");
        var midlets = manager();
        midlets.Import(new ClassLoader(new StubLogger()), jar);
        var moved = Path.Combine(dir, "moved.jar");
        // The copy is byte-identical and so has the same hash, which matches it to the existing
        // entry.
        File.Copy(jar, moved);

        var (setups, first) = midlets.Import(new ClassLoader(new StubLogger()), moved);

        Assert.False(first);
        Assert.Same(midlets.MIDletsList.Single(), setups.Single());
        // The path change was saved, since a freshly loaded manager sees the new path.
        Assert.Equal(moved, manager().MIDletsList.Single().JarPath);
    }

    [Fact]
    public void JarWithoutItsMIDletClassIsRefused()
    {
        var noMidlets = writeJar("a.jar", "MIDlet-Name: Snake", "com/example/Snake.class");
        var noClass = writeJar("b.jar", "MIDlet-1: Snake, , com.example.Snake", "com/example/Other.class");
        var midlets = manager();

        Assert.Throws<ArgumentException>(() => midlets.Import(new ClassLoader(new StubLogger()), noMidlets));
        Assert.Throws<ArgumentException>(() => midlets.Import(new ClassLoader(new StubLogger()), noClass));
        // Neither refused import leaves anything in the stored list.
        Assert.Empty(manager().MIDletsList);
    }

    [Fact]
    public void DetachedCopyDoesNotTouchTheEntry()
    {
        var stored = new DatabasedMIDletInfo { JarSHA1 = "abc" };
        stored.Clock.Value = ClockToolkit.Strict;

        // Detach gives a separate run copy, so changing its compilation mode leaves the stored
        // entry at Disabled.
        var run = stored.Detach();
        run.Compilation.Value = CompilationMode.CrossRoutines;

        Assert.Equal(ClockToolkit.Strict, run.Clock.Value);
        // The clock setting was copied, and a strict clock puts the run in strict mode.
        Assert.True(run.StrictMode);
        Assert.Equal(CompilationMode.Disabled, stored.Compilation.Value);
    }

    [Fact]
    public void ReplaySettingsApplyOnlyToTheSameJarOnADeterministicClock()
    {
        var source = new DatabasedMIDletInfo { JarSHA1 = "abc" };
        source.Clock.Value = ClockToolkit.Weak;
        source.ScreenHeight.Value = 208;
        // The captured record carries the JAR hash and clock along with settings such as the
        // screen height.
        var record = source.Detach().Capture();

        var run = new DatabasedMIDletInfo { JarSHA1 = "abc" }.Detach();
        run.Apply(record);
        Assert.Equal(208, run.ScreenHeight.Value);
        // A weak clock counts as strict mode too.
        Assert.True(run.StrictMode);

        Assert.Throws<HashMismatchException>(() => new DatabasedMIDletInfo { JarSHA1 = "def" }.Detach().Apply(record));
        // A record captured on the default clock is refused by a strict run with
        // UncompatibleRunModeException.
        var realTime = new DatabasedMIDletInfo { JarSHA1 = "abc" }.Detach().Capture();
        Assert.Throws<UncompatibleRunModeException>(() => run.Apply(realTime));
    }

    private MIDletManager manager()
    {
        var midlets = new MIDletManager();
        var deps = new DependencyContainer();
        deps.CacheAs(host);
        deps.Inject(midlets);
        midlets.LoadList();
        return midlets;
    }

    private string writeJar(string name, string midletLine, string classEntry)
    {
        // Writes a minimal JAR: a manifest with a fixed name, vendor and version plus the given
        // MIDlet line, one class entry of a few fixed bytes, and an icon entry.
        var path = Path.Combine(dir, name);
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        using (var manifest = new StreamWriter(zip.CreateEntry("META-INF/MANIFEST.MF").Open(), Encoding.UTF8))
            manifest.Write($"Manifest-Version: 1.0\nMIDlet-Name: Snake\nMIDlet-Vendor: Nokia\nMIDlet-Version: 1.0\n{midletLine}\n");
        using (var cls = zip.CreateEntry(classEntry).Open())
            cls.Write([0xCA, 0xFE, 0xBA, 0xBE, 0, 0, 0, 46]);
        using (var icon = zip.CreateEntry("icon.png").Open())
            icon.Write([0x89, 0x50, 0x4E, 0x47]);
        return path;
    }
}
