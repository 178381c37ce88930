/*
 * Drives a headless game host with console commands to check the text dialog. Confirming hands the
 * callback the initial value with the typed text appended and closes the dialog. Escape closes it
 * without calling back. Each test gets a fresh host and game, set up in the constructor and
 * disposed afterwards.
 */
using MahoLator.Game.Graphics.Dialogs;
using osu.Framework.Platform;
using Xunit;

namespace MahoLator.Game.Tests;

public class EngineTests : IDisposable
{
    private readonly HeadlessGameHost host = new("engine");
    private readonly TestGame game = new();
    private readonly ConsoleCommandInterpreter console;

    public EngineTests()
    {
        host.SetUp(game);
        console = new ConsoleCommandInterpreter(host);
    }

    public void Dispose() => host.Dispose();

    [Fact]
    public void TextDialogPassesTheTypedTextOnOkAndCloses()
    {
        string? result = null;
        game.Add(new TextDialogBox("Rename MIDlet", "Snake", s => result = s, "Save"));
        console.Execute("wait 100");

        // The typed text begins with a space, so it is appended to the initial "Snake" to give
        // "Snake II".
        console.Execute("type  II");
        console.Execute("click save");
        console.Execute("wait 500");

        Assert.Equal("Snake II", result);
        Assert.DoesNotContain("Rename MIDlet", console.Dump());
    }

    [Fact]
    public void EscapeCancelsTheTextDialogThroughItsBindings()
    {
        string? result = null;
        game.Add(new TextDialogBox("Rename MIDlet", "Snake", s => result = s, "Save"));
        console.Execute("wait 100");
        Assert.Contains("Rename MIDlet", console.Dump());

        console.Execute("key Escape");
        console.Execute("wait 500");

        Assert.Null(result);
        Assert.DoesNotContain("Rename MIDlet", console.Dump());
    }

    private class TestGame : osu.Framework.Game
    {
    }
}
