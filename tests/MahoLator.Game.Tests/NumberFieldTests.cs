/*
 * Checks that a BelleIntegerField inside a headless game filters typed input, clamps its bound
 * value at once and rewrites its text when focus leaves. The field is bound to a BindableInt
 * ranged 0 to 100 before the host is set up. Console typing then goes to the focused field.
 */
using MahoLator.Game.Graphics.Belle.Fields;
using osu.Framework.Bindables;
using osu.Framework.Platform;
using Xunit;

namespace MahoLator.Game.Tests;

public class NumberFieldTests
{
    private class FieldGame : osu.Framework.Game
    {
        public readonly BelleIntegerField Field = new() { Width = 100 };

        public FieldGame() => Add(Field);
    }

    [Fact]
    public void TypedNumberIsClampedAndReformattedOnFocusLoss()
    {
        using var host = new HeadlessGameHost("number-field", Directory.CreateTempSubdirectory("ml-field-").FullName);
        var game = new FieldGame();
        var number = new BindableInt(5) { MinValue = 0, MaxValue = 100 };
        game.Field.CurrentNumber = number;
        host.SetUp(game);
        var console = new ConsoleCommandInterpreter(host, TextWriter.Null);
        Assert.Equal("5", game.Field.Text);

        host.Root.ChangeFocus(game.Field);
        // No minus sign while the range stays above zero, and no letters.
        console.Execute("type -4x2");
        Assert.Equal("542", game.Field.Text);
        // The text 542 exceeds MaxValue, so the bound value is already clamped to 100 while the
        // text still shows 542 until focus moves away.
        Assert.Equal(100, number.Value);

        host.Root.ChangeFocus(null);
        Assert.Equal("100", game.Field.Text);
    }
}
