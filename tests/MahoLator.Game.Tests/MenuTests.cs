/*
 * Checks that a first start shows the menu with an empty MIDlet library.
 */
using Xunit;

namespace MahoLator.Game.Tests;

public class MenuTests
{
    [Fact]
    public void FreshStartShowsTheEmptyLibrary()
    {
        using var app = new AppHarness();
        string dump = app.Run("dump");
        Assert.Contains("MenuScreen", dump);
        Assert.Contains("No MIDlets are loaded", dump);
    }
}
