/*
 * Drives the global settings screen with AppHarness command scripts. It checks both the text dump
 * each Run returns and what lands on disk: MLConfig.ini, the imported wallpaper folder, and the
 * XDG desktop entry and mimeapps.list. Each test builds and disposes its own harness. Several
 * values appear in the ini only once the screen is left with Return back, so those tests click it
 * before reading the file.
 */
using MahoLator.Desktop;
using osu.Framework.Graphics.Sprites;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace MahoLator.Game.Tests;

public class SettingsJobsTests
{
    /// <summary>
    /// Re-reads the whole config file from the harness host's storage on each call, so an assertion
    /// made after a later Run sees what that Run wrote.
    /// </summary>
    private static string ini(AppHarness app) => File.ReadAllText(app.Host.Storage.GetFullPath("MLConfig.ini"));

    [Fact]
    public void WallpaperIsImportedDimmedAndRemoved()
    {
        using var app = new AppHarness();
        string png = Path.Combine(app.Dir, "wall.png");
        // A blank 4x3 PNG; its width of 4 is later matched against the loaded texture to show that
        // this file is the one in use.
        new Image<Rgba32>(4, 3).SaveAsPng(png);

        // Dropping the file while the settings screen is open imports it as the wallpaper; the
        // waits give the click and the import time to finish.
        string set = app.Run("click Global settings", "wait 300", $"drop {png}", "wait 300");
        // Single also asserts that the import left exactly one file in the wallpapers folder.
        string name = Path.GetFileName(Directory.GetFiles(app.Host.Storage.GetFullPath("wallpapers")).Single());
        // The imported copy is renamed to bg_ plus 36 lowercase hex digits and dashes, keeping the
        // .png extension, so the dropped file's own name is not reused.
        Assert.Matches("^bg_[0-9a-f-]{36}\\.png$", name);
        Assert.Contains("BelleLabelledText: " + name, set);
        // The background container holds exactly one sprite, and its texture is the 4-pixel-wide
        // image.
        Assert.Equal(4, ((Sprite)app.Game.BgContainer.Single()).Texture!.Width);

        // Clicks the field showing 90, erases both digits and types 60; Enter commits the value.
        app.Run("click 90", "key BackSpace", "key BackSpace", "type 60", "key Enter", "wait 100");
        // The dim entered as 60 is stored as the fraction 0.6.
        Assert.Contains("BackgroundDim = 0.6", ini(app));
        // Removing the wallpaper puts the label back to the solid black text and, as the next
        // assert shows, empties the background container.
        Assert.Contains("Not set (solid black)", app.Run("click Remove wallpaper", "wait 100"));
        Assert.Empty(app.Game.BgContainer);
        // Dropping a path that was never created shows an import failure in the dump rather than
        // failing the run.
        Assert.Contains("Could not import background.", app.Run($"drop {Path.Combine(app.Dir, "gone.png")}", "wait 300"));
    }

    [Fact]
    public void AppearanceValuesAreClampedAndSavedOnLeaving()
    {
        using var app = new AppHarness();
        // Erasing the 1 and typing 7 is clamped to 2, and the game's UiScale bindable already
        // holds the clamped value before the screen is left.
        app.Run("click Global settings", "wait 300", "click 1", "key BackSpace", "type 7", "key Enter", "wait 100");
        Assert.Equal(2f, app.Game.UiScale.Value);

        // The MIDlet scale shows only once autoscale is off.
        app.Run("click Automatically scale", "wait 100", "click 1", "key BackSpace", "type 20", "key Enter",
            "click Icon only", "wait 300", "click Text only", "wait 300", "click Return back", "wait 300");
        // By this point 20 typed into the MIDlet scale field has been clamped to 10, and Icon only
        // followed by Text only leaves Text as the command look; all four values reach the ini
        // through Return back.
        string saved = ini(app);
        Assert.Contains("UiScale = 2", saved);
        Assert.Contains("AutosizeMIDlet = False", saved);
        Assert.Contains("MIDletScale = 10", saved);
        Assert.Contains("CommandLook = Text", saved);
    }

    [Fact]
    public void SoundFontIsChosenResetAndMissingMidiLibraryIsReportedAtLaunch()
    {
        using var app = new AppHarness();
        string sf2 = Path.Combine(app.Dir, "font.sf2");
        File.WriteAllText(sf2, "");
        // An empty .sf2 file is enough, because the drop only records its path, both on screen and
        // as Sf2Name in the ini.
        Assert.Contains("BelleLabelledText: " + sf2, app.Run("click Global settings", "wait 300", $"drop {sf2}", "wait 300"));
        Assert.Contains("Sf2Name = " + sf2, ini(app));
        Assert.Contains("Built-in (Nokia S40v5)", app.Run("click Use built-in sound font", "wait 100"));

        // MakeJar builds a JAR whose manifest declares a single MIDlet along with a class of the
        // given name.
        string jar = app.MakeJar("g.jar", "MIDlet-1: Snake, , com.example.Snake", "com.example.Snake");
        // The first drop adds the JAR and Escape leaves its setup screen; the second drop of the
        // now-known JAR launches it.
        app.Run("click Return back", "wait 300", $"drop {jar}", "wait 300", "key Escape", "wait 300", $"drop {jar}");
        // The loader works on a thread of its own, in real time.
        for (var i = 0; i < 100 && !app.Run("wait 50").Contains("Midi playback won't work."); i++)
            Thread.Sleep(50);
        // The launch reports the MIDI library failing to start as a message; a Run with no
        // commands just returns the current dump.
        Assert.Contains("BASSMIDI failed to initialize. Midi playback won't work.", app.Run());
    }

    [Fact]
    public void LogRoutesAreSavedOnLeaving()
    {
        using var app = new AppHarness();
        // Each click flips one log route, and the new values are checked only after Return back
        // has saved them.
        app.Run("click Global settings", "wait 300", "click Save logs to file", "click standard output", "click Return back", "wait 300");
        Assert.Contains("ForwardLogsToFile = False", ini(app));
        Assert.Contains("ForwardLogsToConsole = True", ini(app));
    }

    [Fact]
    public void DownloadPageOpensAndALocalBuildSkipsTheLaunchCheck()
    {
        using var app = new AppHarness();
        // The five-second wait leaves room for any launch-time check to show its internet prompt;
        // the dump must not contain it.
        string dump = app.Run("click Global settings", "wait 300", "click Go to download page", "wait 5000");
        // The request to open the download page shows up in the harness output.
        Assert.Contains("open url: https://", app.Output.ToString());
        Assert.DoesNotContain("Connect to internet", dump);
    }

    [Fact]
    public void AssociationsAreWrittenAndRemoved()
    {
        // A harness built without a desktop game offers no association support, so the screen says
        // the system is unsupported.
        using (var plain = new AppHarness())
            Assert.Contains("Your system is not supported yet.", plain.Run("click Global settings", "wait 300"));

        // DesktopGame supplies the association handling for this harness.
        using var app = new AppHarness(game: new DesktopGame(null));
        // The current XDG values are kept so the finally block can restore them;
        // SetEnvironmentVariable with null removes a variable that was unset before.
        string? data = Environment.GetEnvironmentVariable("XDG_DATA_HOME"), config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        string entry = Path.Combine(app.Dir, "share", "applications", "maholator.desktop"), list = Path.Combine(app.Dir, "config", "mimeapps.list");
        // Both XDG folders are pointed inside the harness directory, so the desktop entry and
        // mimeapps.list are written there and not in the real user profile.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(app.Dir, "share"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(app.Dir, "config"));
        // Another program is the default for one type, none is for the other.
        const string before = "[Default Applications]\napplication/java-archive=ark.desktop\ntext/plain=gedit.desktop\n";
        // The config folder has to exist before the list can be seeded.
        Directory.CreateDirectory(Path.GetDirectoryName(list)!);
        File.WriteAllText(list, before);
        try
        {
            app.Run("click Global settings", "wait 300", "click Set associations", "wait 100");
            // The written desktop entry declares both JAR MIME types.
            Assert.Contains("MimeType=application/java-archive;application/x-java-archive;", File.ReadAllText(entry));
            var lines = File.ReadAllLines(list);
            // For the type that already had a default, the app's entry goes first and the old
            // handler is kept after it; the type that had none gets only the app's entry.
            Assert.Equal("application/java-archive=maholator.desktop;ark.desktop", Assert.Single(lines, l => l.StartsWith("application/java-archive=")));
            Assert.Equal("application/x-java-archive=maholator.desktop", Assert.Single(lines, l => l.StartsWith("application/x-java-archive=")));

            app.Run("click Remove associations", "wait 100");
            Assert.False(File.Exists(entry));
            // After removal the list equals the seeded text exactly, so only what was added gets
            // taken out.
            Assert.Equal(before, File.ReadAllText(list));
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        }
    }
}
