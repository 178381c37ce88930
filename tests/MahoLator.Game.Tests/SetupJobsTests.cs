/*
 * Exercises a new MIDlet's setup screen. The constructor drops a JAR so that each test starts on
 * that screen; the test then makes choices and reopens the screen from the menu to see them shown
 * again. It also reads midlets.json to check what was stored. xUnit creates a new instance for
 * each test, so every test gets its own harness and JAR, which Dispose frees.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace MahoLator.Game.Tests;

/// <summary>Jobs 8-11: a new MIDlet's setup screen, left and opened again from the menu.</summary>
public class SetupJobsTests : IDisposable
{
    private readonly AppHarness app = new();

    public SetupJobsTests()
    {
        // The manifest gives the MIDlet's name, icon path and main class, plus its name and
        // vendor.
        string jar = app.MakeJar("snake.jar", "MIDlet-1: Snake, /icon.png, com.example.Snake\nMIDlet-Name: Snake\nMIDlet-Vendor: Example", "com.example.Snake");
        app.Run($"drop {jar}", "wait 500");
    }

    public void Dispose() => app.Dispose();

    /// <summary>
    /// Leaves the setup screen, right-clicks the MIDlet's entry and opens Settings, then returns
    /// the dump of the reopened screen.
    /// </summary>
    private string reopen() => app.Run("key Escape", "wait 500", "rclick Snake", "wait 300", "click Settings", "wait 500");

    /// <summary>
    /// The first entry of the stored MIDlet list, read from disk again on each call.
    /// </summary>
    private JToken stored() => JArray.Parse(File.ReadAllText(Path.Combine(app.Dir, "data", "midlets.json")))[0];

    /// <summary>
    /// Returns the dump text that follows the first occurrence of label; for example, a dump
    /// holding "Width x Height\n  A" gives "\n  A" for that label.
    /// </summary>
    private static string after(string dump, string label) => dump[(dump.IndexOf(label, StringComparison.Ordinal) + label.Length)..];

    [Fact]
    public void DisplayPresetSwapAndGraphicsFlowAreStored()
    {
        // The dump is captured right after the click so the explanation that Sync size shows can
        // be checked.
        string sync = app.Run("click Sync size", "wait 100");
        // Picks the 176x220 preset and then Swap, so reopening shows a width of 220 and a height
        // of 176.
        app.Run("click Constant size", "click Presets", "wait 300", "click 176x220", "wait 300", "click Swap");
        app.Run("click PaintAndFlush", "wait 300", "click FlushOnRequest", "wait 300");
        string dump = reopen();

        Assert.Contains("Most games, released by large studios, were made for specific display sizes", sync);
        Assert.StartsWith("\n  BelleIntegerField: 220\n  SpriteText: x\n  BelleIntegerField: 176", after(dump, "Width x Height"));
        Assert.Contains("FlushOnRequest", dump);
        // FlushOnRequest is stored as 1 in GraphicsFlow.
        Assert.Equal(1, (int)stored()["GraphicsFlow"]!);
    }

    [Fact]
    public void StrictClockWithZeroTicksShowsInfiniteRate()
    {
        // Sets the clock to Strict and clicks the field showing 166667; the six backspaces below
        // erase its six digits so that 0 can be typed.
        app.Run("click RealTime", "wait 300", "click Strict", "wait 300", "click 166667");
        for (var i = 0; i < 6; i++)
            app.Run("key BackSpace");
        app.Run("type 0", "key Enter");
        string dump = reopen();

        // With zero ticks per cycle the status reads Enabled and the rate shows as Infinity.
        Assert.Contains("BelleLabelledLine: Enabled\n    TextFlowContainer: Status", dump);
        Assert.Contains("Infinity", dump);
        Assert.Contains("01.01.2010 00:00:00", dump);
        // The zero itself is stored, not replaced by a default.
        Assert.Equal(0, (int)stored()["TicksPerCycle"]!);
    }

    [Fact]
    public void PickedLayoutIsShownWhenSetupOpensAgain()
    {
        // Creates a layout named Mine by cloning the default one in the input settings.
        app.Run("key Escape", "wait 500", "click Input settings", "wait 500", "click Open list", "wait 500", "click Clone default Nokia", "wait 300", "type Mine", "click Create", "wait 300");
        // The Escapes back out of the layout screens, and the MIDlet's settings are opened again.
        app.Run("key Escape", "wait 500", "key Escape", "wait 500", "key Escape", "wait 500", "rclick Snake", "wait 300", "click Settings", "wait 500");
        app.Run("click Nokia / Sony", "wait 300", "click Mine", "wait 300");
        string dump = reopen();

        // The layout file is named after its id, and the MIDlet stores that id rather than the
        // name Mine.
        string layout = Path.GetFileNameWithoutExtension(Directory.GetFiles(Path.Combine(app.Dir, "data", "layouts")).Single());
        Assert.Equal(layout, (string)stored()["Layout"]!);
        Assert.StartsWith("\n  SpriteText: Mine", after(dump, "Keyboard layout"));
    }

    [Fact]
    public void CrossCompilingIsSkippedInStrictMode()
    {
        // Changes Crash to Expand for heap overflow, picks Cross-compile, then makes the clock
        // Strict.
        app.Run("click Crash", "wait 300", "click Expand", "wait 300", "click Cross-compile", "click RealTime", "wait 300", "click Strict", "wait 300");
        Assert.StartsWith("\n  SpriteText: Expand", after(reopen(), "heap slots"));
        // Clicking the MIDlet launches it.
        app.Run("key Escape", "wait 500", "click Snake");
        string dump = "";
        // The loader runs on its own thread, so the loop polls the dump up to 100 times, waiting
        // 50 ms in the app and 50 ms of real time on each pass, until the cross-compiling message
        // appears.
        for (var i = 0; i < 100 && !(dump = app.Run("wait 50")).Contains("Cross-compiling"); i++)
            Thread.Sleep(50);

        Assert.Contains("Cross-compiling in strict mode is not supported. It was skipped.", dump);
        // Both choices stay stored even though compiling was skipped: Expand as 2 and
        // Cross-compile as 1.
        Assert.Equal(2, (int)stored()["OnOverflow"]!);
        Assert.Equal(1, (int)stored()["Compilation"]!);
    }
}
