/*
 * Tests the Belle controls and the screens built from them in two ways. Three tests run the whole
 * program through AppHarness and drive it with console commands, reading results from the dump
 * text or from the saved key bindings file. The others host one control inside ControlsGame on a
 * headless host built by start, drive it through the console or the host's root, and read the
 * control's state directly. start must run before console or host is used, and Dispose removes the
 * temp folder in both cases.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Lists;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Input;
using MahoLator.Game.Input.Binding;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Bindings;
using osu.Framework.Platform;
using osu.Framework.Testing;
using Xunit;

namespace MahoLator.Game.Tests;

public class BelleTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a folder of its own.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory("ml-belle").FullName;
    /// <summary>
    /// Stays null in the tests that only use AppHarness, which is why Dispose reaches it through ?.
    /// </summary>
    private HeadlessGameHost host = null!;
    private ConsoleCommandInterpreter console = null!;

    public void Dispose()
    {
        host?.Dispose();
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// The 100 ms console wait lets the game load and lay out before a test touches its controls.
    /// </summary>
    private void start(osu.Framework.Game game)
    {
        host = new HeadlessGameHost("belle", dir);
        host.SetUp(game);
        console = new ConsoleCommandInterpreter(host);
        console.Execute("wait 100");
    }

    [Fact]
    public void RunnerPanelIsMovedAndClosedThroughItsContextMenu()
    {
        using var app = new AppHarness();
        // The MIDlet-1 line names test.Main, and the jar holds an entry for that class, so the
        // drop is taken as a runnable MIDlet.
        string jar = app.MakeJar("panel.jar", "MIDlet-1: Panel, , test.Main\nMIDlet-Name: Panel\nMIDlet-Vendor: Tests\nMIDlet-Version: 1.0", "test.Main");
        app.Run($"drop {jar}", "wait 500", "key Escape", "wait 500", $"drop {jar}");
        // Polls up to 100 times, each a 50 ms console wait plus a 50 ms sleep, so about 10 s at
        // most, until the dump names DefaultRunnerScreen; the runner starts on real time, so a
        // fixed wait could be too short.
        for (var i = 0; i < 100 && !app.Run("wait 50").Contains("DefaultRunnerScreen"); i++)
            Thread.Sleep(50);

        app.Run("click Manage emulator UI", "wait 300", "click Standard output", "wait 300", "key Escape", "wait 300");
        // The panel's menu offers only the move to the side it is not on: Move to right at first,
        // and Move to left once it has moved.
        string menu = app.Run("rclick Standard output", "wait 300");
        Assert.Contains("Move to right", menu);
        Assert.DoesNotContain("Move to left", menu);

        menu = app.Run("click Move to right", "wait 300", "rclick Standard output", "wait 300");
        Assert.Contains("Move to left", menu);
        Assert.DoesNotContain("Move to right", menu);

        // After Close panel, the dump no longer names the panel at all.
        Assert.DoesNotContain("Standard output", app.Run("click Close panel", "wait 300"));
    }

    [Fact]
    public void BindingDeletedThroughItsContextMenuIsSavedOnLeaving()
    {
        using var app = new AppHarness();
        app.Run("key Control+I", "wait 300");

        // The binding's menu offers Delete, and Remove this bind must not appear in it.
        string menu = app.Run("rclick F8", "wait 300");
        Assert.Contains("Delete", menu);
        Assert.DoesNotContain("Remove this bind", menu);
        Assert.Contains("screen: MenuScreen", app.Run("click Delete", "wait 300", "key Escape", "wait 300"));

        // A fresh store, seeded with the defaults, reads the file back from the host's storage, so
        // the checks see what was written on leaving rather than the in-memory state.
        var saved = new HeadlessEnumBindingsStore<RunnerAction>(RunnerKeyBindings.Default);
        saved.LoadFromFile(app.Host);
        // LoadState has no binding left while SaveState keeps its one, so only the deleted bind is
        // gone.
        Assert.Empty(saved.GetForAction(RunnerAction.LoadState));
        Assert.Single(saved.GetForAction(RunnerAction.SaveState));
    }

    [Fact]
    public void KeypadCellEmptiedInTheDesignerStaysEmpty()
    {
        using var app = new AppHarness();
        // Clones the default Nokia layout as Mine and opens its physical layout designer, so the
        // edit below changes a user layout.
        app.Run("key Control+I", "wait 300", "click Open list", "wait 300", "click Clone default Nokia", "wait 300",
            "type Mine", "click Create", "wait 300", "click Change physical layout", "wait 300");

        // Sets the Left soft key cell to No button and leaves; opening the designer again shows
        // what was kept.
        app.Run("click Left soft key", "wait 300", "click No button", "wait 300", "key Escape", "wait 300");
        string cells = app.Run("click Change physical layout", "wait 300");

        Assert.Contains("No button", cells);
        Assert.DoesNotContain("Left soft key", cells);
        // The neighbouring Right soft key cell must be unchanged.
        Assert.Contains("Right soft key", cells);
    }

    [Fact]
    public void ConfirmTogglesOnlyTheFocusedControlOnRelease()
    {
        var first = new BelleCheckBox { Text = "First", RelativeSizeAxes = Axes.X };
        var second = new BelleCheckBox { Text = "Second", RelativeSizeAxes = Axes.X };
        start(new ControlsGame(new NavigableForm { Children = [first, second] }));

        // With no control focused yet, Enter toggles neither box.
        console.Execute("key Enter");
        Assert.False(first.Current.Value || second.Current.Value);

        // Tab focuses the first box; pressing and releasing Enter in separate steps shows that the
        // toggle happens on release, not on press.
        console.Execute("key Tab");
        host.Root.PressKey(InputKey.Enter);
        Assert.False(first.Current.Value);
        host.Root.ReleaseKey(InputKey.Enter);
        Assert.True(first.Current.Value);
        Assert.False(second.Current.Value);

        // A mouse click still toggles a box that does not have focus.
        console.Execute("click Second");
        Assert.True(second.Current.Value);
    }

    /// <summary>
    /// Each case puts the dropdown in a corner of the screen and expects the popover anchored at
    /// that same corner, so it opens inward; for example, from BottomRight it grows up and to the
    /// left.
    /// </summary>
    [Theory]
    [InlineData(Anchor.TopLeft, Anchor.TopLeft)]
    [InlineData(Anchor.TopCentre, Anchor.TopCentre)]
    [InlineData(Anchor.BottomRight, Anchor.BottomRight)]
    [InlineData(Anchor.BottomLeft, Anchor.BottomLeft)]
    public void PopoverOpensAwayFromTheNearestEdgesAndReturnClosesIt(Anchor corner, Anchor expected)
    {
        var dropdown = new BelleDropdown<string>
        {
            Items = ["Alpha", "Beta"],
            Width = 200,
            Anchor = corner,
            Origin = corner,
        };
        start(new ControlsGame(dropdown));

        // Clicking the shown value opens the list, and the 300 ms wait lets the transition finish.
        console.Execute("click Alpha");
        console.Execute("wait 300");
        // Single also checks that exactly one popover exists.
        var popover = host.Root.ChildrenOfType<BellePopover>().Single();
        Assert.Equal(expected, popover.PopoverAnchor);

        // Escape hides the popover and leaves the selection at Alpha.
        console.Execute("key Escape");
        console.Execute("wait 300");
        Assert.DoesNotContain(host.Root.ChildrenOfType<BellePopover>(), p => p.State.Value == Visibility.Visible);
        Assert.Equal("Alpha", dropdown.Current.Value);

        console.Execute("click Alpha");
        console.Execute("wait 300");
        // Picking Beta both sets the value and closes the popover.
        console.Execute("click Beta");
        Assert.Equal("Beta", dropdown.Current.Value);
        Assert.DoesNotContain(host.Root.ChildrenOfType<BellePopover>(), p => p.State.Value == Visibility.Visible);
    }

    [Fact]
    public void DropdownShowsTheLastListWhenItemsAreReplacedTwiceInAFrame()
    {
        var dropdown = new BelleDropdown<string> { Items = ["Alpha", "Beta"], Width = 200 };
        start(new ControlsGame(dropdown));

        // Both replacements happen before any frame runs, so only the frame after the wait can
        // show a list, and it must be the second one.
        dropdown.Items = ["Gamma", "Delta"];
        dropdown.Items = ["Epsilon"];
        console.Execute("wait 100");

        Assert.Equal("Epsilon", dropdown.Current.Value);
        Assert.Contains("Epsilon", console.Dump());
    }

    [Fact]
    public void ItemAddedBeforeTheSelectedOneLeavesOneMarked()
    {
        var list = new BelleOptionsList { ItemsList = [new MLMenuItem("One"), new MLMenuItem("Two")] };
        start(new ControlsGame(list));

        // Selects index 1, which is Two; after Zero is inserted at the front, index 1 is One, and
        // only One may show as marked, not Two as well.
        list.SelectedItem.Value = 1;
        list.Items.Insert(0, new MLMenuItem("Zero"));

        Assert.Equal(["One"], list.Children.Where(x => x.Selected.Value).Select(x => x.Model.Text));
    }

    /// <summary>
    /// The controls in the program's own nesting: key bindings, then popovers.
    /// </summary>
    private partial class ControlsGame(Drawable content) : osu.Framework.Game
    {
        /// <summary>
        /// CreateChildDependencies assigns this before load runs, so load can cache into it.
        /// </summary>
        private DependencyContainer dependencies = null!;

        protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
            => dependencies = new DependencyContainer(base.CreateChildDependencies(parent));

        [BackgroundDependencyLoader]
        private void load()
        {
            // The controls read MLConfig from dependencies, so it is cached here from the host's
            // storage before the content is added under the key bindings and popover container.
            dependencies.Cache(new MLConfig(Host.Storage));
            Add(new GlobalKeyBindings
            {
                RelativeSizeAxes = Axes.Both,
                Child = new MLPopoverContainer
                {
                    RelativeSizeAxes = Axes.Both,
                    Child = content,
                },
            });
        }
    }
}
