/*
 * Exercises the layouts manager against a real temporary directory. A layout created and saved by
 * one manager reads back identically through a new one. The built-in layout refuses key edits and
 * survives save and delete untouched. A missing id falls back to the first stored layout, or to
 * the locked built-in when none is stored. Every manager is fresh, injected with the host and
 * loaded, so each check sees only what storage holds.
 */
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Input.Bindings;
using osu.Framework.Platform;
using Xunit;
using static MahoLator.Game.Input.MIDletLayoutsManager;

namespace MahoLator.Game.Tests;

public class LayoutsTests : IDisposable
{
    private readonly string dir = Directory.CreateTempSubdirectory("ml-layouts").FullName;
    private readonly GameHost host;

    public LayoutsTests() => host = new HeadlessGameHost("layouts", dir);

    /// <summary>
    /// The host is released first, and then the test's temporary directory is removed with its
    /// contents.
    /// </summary>
    public void Dispose()
    {
        host.Dispose();
        Directory.Delete(dir, true);
    }

    [Fact]
    public void CreatedRenamedAndSavedLayoutReadsBackTheSame()
    {
        var layouts = manager();
        var layout = layouts.AddEmpty("Mine");
        layout.LayoutName = "Renamed";
        layout.AddKeyCode(53);
        // Keys maps each key code to its name pair. Code 53 must be added with AddKeyCode before
        // it can be renamed.
        layout.Keys[53] = new KeyDescription("Five", "5");
        layout.Add(new KeyCombination(InputKey.Control, InputKey.F), 53);
        // One group of one row and two columns: key 53, then an empty cell.
        layout.PhysicalLayout = [new int?[,] { { 53, null } }];
        layouts.Save(layout.Id);

        var (read, status) = manager().GetLayout(layout.Id);

        Assert.Equal(LayoutGetStatus.Found, status);
        Assert.Equal("Renamed", read.LayoutName);
        Assert.Equal(new KeyDescription("Five", "5"), read.Keys[53]);
        Assert.Equal("Five", read.GetName(53).ToString());
        var binding = Assert.Single(read.GetForAction(53));
        Assert.Equal(new KeyCombination(InputKey.Control, InputKey.F).ToString(), binding.KeyCombination.ToString());
        Assert.Equal(53, read.PhysicalLayout![0][0, 0]);
        Assert.Null(read.PhysicalLayout[0][0, 1]);
        // GetAll lists the built-in layout first, followed by the stored ones.
        Assert.Equal([BuiltinLayouts.NokiaLayoutGuid, layout.Id], manager().GetAll().Select(x => x.Id));
    }

    [Fact]
    public void BuiltinLayoutRefusesEdits()
    {
        var layouts = manager();
        var (nokia, status) = layouts.GetLayout(BuiltinLayouts.NokiaLayoutGuid);
        Assert.Equal(LayoutGetStatus.Found, status);
        Assert.True(nokia.Locked);
        Assert.Throws<InvalidOperationException>(() => nokia.AddKeyCode(100));

        // Renaming does not throw, but neither the save nor the delete reaches storage, as the
        // fresh manager below shows.
        nokia.LayoutName = "Changed";
        layouts.Save(nokia.Id);
        layouts.Delete(nokia.Id);

        var again = manager();
        Assert.Equal("Nokia / SonyEricsson", again.GetLayout(nokia.Id).Item1.LayoutName);
        Assert.Equal(nokia.Id, again.GetAll().Single().Id);
    }

    [Fact]
    public void MissingLayoutFallsBackToFirstStoredThenToBuiltin()
    {
        var layouts = manager();
        // With nothing stored, an unknown id yields the locked built-in layout.
        Assert.Equal(LayoutGetStatus.ReturnedLocked, layouts.GetLayout(Guid.NewGuid()).Item2);

        // DupNokia copies the built-in layout's keys and default binds into a new unlocked layout.
        var copy = layouts.DupNokia("Copy");
        Assert.False(copy.Locked);
        Assert.Equal(BuiltinLayouts.Nokia.Keys.Count, copy.Keys.Count);
        Assert.Equal(BuiltinLayouts.NokiaDefaultBinds.Length, copy.Bindings.Count);

        var (fallback, status) = layouts.GetLayout(Guid.NewGuid());
        Assert.Equal(LayoutGetStatus.ReturnedFirst, status);
        // Once a stored layout exists, an unknown id returns that same instance instead.
        Assert.Same(copy, fallback);

        layouts.Delete(copy.Id);
        // After the copy is deleted, a fresh manager has nothing stored and falls back to the
        // built-in layout again.
        Assert.Equal(LayoutGetStatus.ReturnedLocked, manager().GetLayout(copy.Id).Item2);
    }

    private MIDletLayoutsManager manager()
    {
        var layouts = new MIDletLayoutsManager();
        var deps = new DependencyContainer();
        deps.CacheAs(host);
        deps.Inject(layouts);
        layouts.Load();
        return layouts;
    }
}
