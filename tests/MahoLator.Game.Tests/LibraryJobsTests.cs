/*
 * Runs the MIDlet library tasks end to end through the app harness. These cover importing by drop,
 * paste or picker, launching, moved or rebuilt JARs, load issues, renaming, and forgetting or
 * deleting entries. JARs are built from the shared manifest, and until polls the screen dump while
 * background loading or downloading finishes. Checks read both the dump and the files under the
 * data directory: the per-hash MIDlet folders and midlets.json.
 */
using System.IO.Compression;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Files;
using osu.Framework.Testing;
using osuTK;
using Xunit;

namespace MahoLator.Game.Tests;

/// <summary>
/// The library jobs as a user does them through the console commands.
/// </summary>
public class LibraryJobsTests
{
    /// <summary>
    /// Declares one MIDlet, Snake, whose class is com.example.Snake. The empty field between the
    /// commas is its icon path.
    /// </summary>
    private const string manifest = "MIDlet-Name: Snake\nMIDlet-Vendor: Example\nMIDlet-Version: 1.0\nMIDlet-1: Snake, , com.example.Snake";

    /// <summary>Imports the JAR and goes back to the menu.</summary>
    private static string import(AppHarness app)
    {
        string path = app.MakeJar("snake.jar", manifest, "com.example.Snake");
        // Escape leaves the setup screen that follows a drop, returning to the menu with the new
        // entry listed.
        app.Run($"drop {path}", "wait 300", "key Escape", "wait 300");
        return path;
    }

    /// <summary>The loader and the download work on threads of their own, in real time.</summary>
    private static string until(AppHarness app, string text, params string[] commands)
    {
        string dump = app.Run([.. commands, "wait 50"]);
        // Runs at most 200 rounds of a 50 ms sleep plus a wait command. It returns the last dump
        // whether or not the text appeared, so callers still assert on it.
        for (int i = 0; i < 200 && !dump.Contains(text); i++)
        {
            Thread.Sleep(50);
            dump = app.Run("wait 50");
        }

        return dump;
    }

    /// <summary>
    /// Each imported JAR gets a folder here named by its hash, which the tests below read back.
    /// </summary>
    private static string midletsDir(AppHarness app) => Path.Combine(app.Dir, "data", "midlets");

    [Fact]
    public void FileOfAnotherKindIsNotImportedInTheMenu()
    {
        using var app = new AppHarness();
        string text = Path.Combine(app.Dir, "readme.txt");
        File.WriteAllText(text, "hi");

        string dump = app.Run($"drop {text}", "wait 300");

        // The refusal is shown in the menu, and the library stays empty.
        Assert.Contains("Can't import this file.", dump);
        Assert.Contains("No MIDlets are loaded", dump);
    }

    [Fact]
    public void ImportDialogGivesTheFilePickerRoomAndCancels()
    {
        using var app = new AppHarness();
        app.Run("click Import a file", "wait 300");

        // The picker must get more than 100 units of height inside the dialog.
        Assert.True(app.Host.Root.ChildrenOfType<BelleFileSelector>().Single().DrawHeight > 100);
        Assert.DoesNotContain("Acceptable files", app.Run("click Cancel", "wait 300"));
    }

    [Fact]
    public void FailedDownloadShowsTheNoNetworkBadgeAndLeaves()
    {
        using var app = new AppHarness();
        // Plain text on the clipboard is refused before any download is tried.
        Assert.Contains("Attempt to paste not a JAR file.", app.Run("clip hello", "key Control+V", "wait 100"));

        // Nothing listens on port 9 here.
        string dump = until(app, "Connect to internet", "clip http://127.0.0.1:9/snake.jar", "key Control+V");

        Assert.Contains("Connect to internet", dump);
        Assert.Contains("screen: MenuScreen", dump);
    }

    [Fact]
    public void MenuEntryTellsItsJarIsGoneUntilDroppedAgainThenLaunches()
    {
        using var app = new AppHarness();
        string jar = import(app), moved = Path.Combine(app.Dir, "moved.jar");
        // Moving the JAR leaves its entry pointing at a missing file until the file is dropped
        // again from its new place.
        File.Move(jar, moved);

        Assert.Contains("MIDlet JAR package could not be found.", app.Run("click Snake", "wait 300"));
        string dump = until(app, "DefaultRunnerScreen", $"drop {moved}");
        Assert.Contains("Send exit signal to MIDlet", dump);
    }

    [Fact]
    public void LoadIssuesAreListedCopiedAndCanBeSkipped()
    {
        using var app = new AppHarness();
        string jar = app.MakeJar("snake.jar", manifest, "com.example.Snake");
        using (var zip = ZipFile.Open(jar, ZipArchiveMode.Update))
            zip.CreateEntry("com/example/Junk.class").Open().Write("junk"u8);
        app.Run($"drop {jar}", "wait 300", "key Escape", "wait 300");

        string dump = until(app, "Run anyway", "click Snake");
        Assert.Contains("Not a class file.", dump);
        app.Run("click Copy all errors");
        string copied = app.Host.Clipboard.GetText()!;
        Assert.Contains("Attempted to load MIDlet \"Snake\"", copied);
        // The copied text holds a header naming the MIDlet, then each issue with its kind and
        // class.
        Assert.Contains("ClassWarning, com/example/Junk: Not a class file.", copied);

        // Skipping the issues starts the runner anyway.
        Assert.Contains("DefaultRunnerScreen", app.Run("click Run anyway", "wait 300"));
    }

    [Fact]
    public void ChangedJarGetsItsNewHashAndKeepsItsData()
    {
        using var app = new AppHarness();
        string jar = import(app);
        string oldHash = Path.GetFileName(Assert.Single(Directory.GetDirectories(midletsDir(app))));
        File.WriteAllText(Path.Combine(midletsDir(app), oldHash, "note.txt"), "kept");
        // The added manifest line changes the JAR's bytes, and so its hash, while the path stays
        // the same.
        File.Copy(app.MakeJar("rebuilt.jar", manifest + "\nMIDlet-Description: rebuilt", "com.example.Snake"), jar, true);

        Assert.Contains("Hash mismatch", until(app, "Hash mismatch", "click Snake"));
        Assert.Contains("DefaultRunnerScreen", until(app, "DefaultRunnerScreen", "click Update hash"));

        string newHash = Path.GetFileName(Assert.Single(Directory.GetDirectories(midletsDir(app))));
        Assert.NotEqual(oldHash, newHash);
        // Updating the hash renames the data folder to the new hash, keeps the files inside it,
        // and records the new hash in midlets.json.
        Assert.True(File.Exists(Path.Combine(midletsDir(app), newHash, "note.txt")));
        Assert.Contains(newHash, File.ReadAllText(Path.Combine(app.Dir, "data", "midlets.json")));
    }

    [Fact]
    public void EntryIsRenamedLocatedAndItsHashCopied()
    {
        using var app = new AppHarness();
        string jar = import(app);

        // The second tap lands while the closed menu still fades out.
        app.Run("rclick Snake", "wait 300", "click Go to JAR file", "click Go to JAR file", "wait 300", "rclick Snake", "wait 300", "click Settings", "wait 300");
        // The typed text begins with a space, so the displayed name becomes "Snake II".
        app.Run("key Down", "type  II", "click Copy SHA1", "key Escape", "key Escape", "wait 300");

        Assert.Contains($"present file: {jar}", app.Output.ToString());
        Assert.Contains("Snake II", app.Run());
        // The copied hash is part of the name of the entry's data folder.
        Assert.Contains(app.Host.Clipboard.GetText()!, Directory.GetDirectories(midletsDir(app))[0]);
        Assert.Contains("\"DisplayableName\": \"Snake II\"", File.ReadAllText(Path.Combine(app.Dir, "data", "midlets.json")));
    }

    [Fact]
    public void ForgetKeepsTheDataAndDeleteRemovesIt()
    {
        using var app = new AppHarness();
        string jar = import(app);

        Assert.Contains("Forget this MIDlet?", app.Run("rclick Snake", "wait 300", "click Forget this MIDlet", "wait 300"));
        Assert.Equal(new Vector2(218, 50), app.Host.Root.ChildrenOfType<OkBelleButton>().Single().DrawSize);
        Assert.Contains("Snake", app.Run("click Cancel", "wait 300"));
        string dump = app.Run("rclick Snake", "wait 300", "click Forget this MIDlet", "wait 300", "click Ok", "wait 300");
        Assert.Contains("No MIDlets are loaded", dump);
        // Forgetting removes the entry but keeps its data folder.
        Assert.Single(Directory.GetDirectories(midletsDir(app)));

        // Dropping the same JAR again restores the entry so that the delete path can be tested.
        app.Run($"drop {jar}", "wait 300", "key Escape", "wait 300");
        dump = app.Run("rclick Snake", "wait 300", "click Delete with data", "wait 300", "click Ok", "wait 300");
        Assert.Contains("No MIDlets are loaded", dump);
        Assert.Empty(Directory.GetDirectories(midletsDir(app)));
    }
}
