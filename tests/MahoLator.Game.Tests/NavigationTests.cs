/*
 * Drives menu navigation through the app harness: the About screen and its link, keyboard control
 * of an entry's menu, the refusal to import on a settings screen, and quitting.
 */
using Xunit;

namespace MahoLator.Game.Tests;

public class NavigationTests
{
    [Fact]
    public void AboutShowsNoNetworkBadgeOpensLinksAndReturns()
    {
        using var app = new AppHarness();
        string dump = app.Run("click About MahoLator", "wait 300");
        // The images are fetched on a thread of their own, in real time; none can be reached here.
        for (int i = 0; i < 200 && !dump.Contains("Connect to internet"); i++)
        {
            Thread.Sleep(50);
            dump = app.Run("wait 50");
        }

        Assert.Contains("screen: AboutScreen", dump);
        Assert.Contains("Connect to internet", dump);
        app.Run("click Site");
        Assert.Contains("open url: https://assets.example/ml/", app.Output.ToString());
        Assert.Contains("screen: MenuScreen", app.Run("key Escape", "wait 300"));
    }

    [Fact]
    public void KeyboardOpensTheEntryMenuClosesItAndEscapeQuitsFromTheMenu()
    {
        using var app = new AppHarness();
        string jar = app.MakeJar("snake.jar", "MIDlet-Name: Snake\nMIDlet-Vendor: Example\nMIDlet-1: Snake, , com.example.Snake", "com.example.Snake");
        app.Run($"drop {jar}", "wait 300", "key Escape", "wait 300");

        // Down selects the entry, and Shift+Enter opens its menu.
        Assert.Contains("Forget this MIDlet", app.Run("key Down", "key Shift+Enter", "wait 600"));
        Assert.DoesNotContain("Forget this MIDlet", app.Run("key Escape", "wait 300"));
        // Escape with the entry menu open only closes the menu and does not quit.
        Assert.False(app.Host.ExitRequested);

        Assert.Contains("This screen can't import any files.", app.Run("click Input settings", "wait 300", "click Import a file", "wait 100"));
        // These Escapes close the message and walk back from the settings screens to the menu.
        app.Run("key Escape", "key Escape", "wait 300", "key Escape", "wait 300");
        Assert.Contains("screen: MenuScreen", app.Run());

        app.Run("key Escape");
        // Escape on the menu itself asks the host to exit.
        Assert.True(app.Host.ExitRequested);
    }
}
