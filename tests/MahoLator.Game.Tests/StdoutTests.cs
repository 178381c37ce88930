/*
 * Feeds StdoutManager a UTF-8 string one byte at a time and checks that its multibyte characters
 * decode whole, the newline ends a logged line, and the tail stays current.
 */
using System.Text;
using MahoLator.Game.Ui.Runner;
using Xunit;

namespace MahoLator.Game.Tests;

public class StdoutTests
{
    [Fact]
    public void MultibyteCharactersAssembleIntoLines()
    {
        var stdout = new StdoutManager();
        var lines = new List<string>();
        stdout.OnNewLine += lines.Add;

        foreach (byte b in Encoding.UTF8.GetBytes("Привет\nwor"))
            stdout.OnNewByte(b);

        Assert.Equal(["Привет"], lines);
        Assert.Equal(["Привет"], stdout.Log);
        Assert.Equal("wor", stdout.CurrentLogLine);
    }
}
