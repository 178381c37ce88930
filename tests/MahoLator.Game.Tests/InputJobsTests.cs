using Xunit;
using Xunit.Abstractions;
using osu.Framework.Graphics;

namespace MahoLator.Game.Tests;

public class InputJobsTests(ITestOutputHelper log)
{
    [Fact]
    public void Scratch()
    {
        using var app = new AppHarness();
        app.Run("click Input settings", "wait 300", "click Open list", "wait 300");
        log.WriteLine(app.Run("click Edit", "wait 300", "click Change bindings", "wait 300"));
        log.WriteLine(app.Run("click Return back", "wait 300", "click Change physical layout", "wait 300"));
        log.WriteLine(app.Run("click Return back", "wait 300", "click Return back", "wait 300", "click Create empty", "wait 300", "type Pad", "click Create", "wait 300",
            "click Add", "wait 300", "type 53", "key Enter", "wait 300", "click Add", "wait 300", "type -5", "key Enter", "wait 300"));
        log.WriteLine(app.Run("click Change bindings", "wait 300"));
        log.WriteLine(app.Run("click Add", "wait 300", "key F4", "wait 300"));
        log.WriteLine(app.Run("click Return back", "wait 300", "click Change physical layout", "wait 300"));
        log.WriteLine(app.Run("click Add group", "wait 300"));
        log.WriteLine(app.Run("click 0", "key BackSpace", "type 1", "key Enter"));
        log.WriteLine(app.Run("click 0", "key BackSpace", "type 2", "key Enter"));
        log.WriteLine(app.Run("click Add group", "wait 300"));
        log.WriteLine(app.Run("click No button", "wait 300"));
        log.WriteLine(app.Run("click 53: Key", "wait 300"));
        log.WriteLine(app.Run("click Return back", "wait 300", "click Return back", "wait 300"));
        foreach (var f in Directory.GetFiles(app.Dir, "*.json", SearchOption.AllDirectories)) log.WriteLine(f + "\n" + File.ReadAllText(f));
        log.WriteLine(app.Output.ToString());
    }
}
