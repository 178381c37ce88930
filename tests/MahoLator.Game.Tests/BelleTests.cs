using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Menu;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Input;
using MahoLator.Game.Input.Binding;
using MahoLator.Game.Models;
using MahoLator.Game.Ui.Settings;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Bindings;
using osu.Framework.Localisation;
using osu.Framework.Platform;
using osu.Framework.Testing;
using Xunit;

namespace MahoLator.Game.Tests;

public class BelleTests : IDisposable
{
    private readonly string dir = Directory.CreateTempSubdirectory("ml-belle").FullName;
    private readonly HeadlessGameHost host;
    private ConsoleCommandInterpreter console = null!;

    public BelleTests() => host = new HeadlessGameHost("belle", dir);

    public void Dispose()
    {
        host.Dispose();
        Directory.Delete(dir, true);
    }

    private void start(osu.Framework.Game game)
    {
        host.SetUp(game);
        console = new ConsoleCommandInterpreter(host);
        console.Execute("wait 100");
    }

    [Fact]
    public void BindingDeletedThroughItsContextMenuStaysDeleted()
    {
        var dialogs = new RecordingDialogs();
        var binds = new HeadlessEnumBindingsStore<RunnerAction>(RunnerKeyBindings.Default);
        start(new ControlsGame(new BindingsSection<RunnerAction>("Runner actions", binds), dialogs));

        console.Execute("rclick F8");
        console.Execute("wait 300");
        Assert.Contains("Delete", console.Dump());

        console.Execute("click Delete");
        binds.SaveToFile(host);

        var saved = new HeadlessEnumBindingsStore<RunnerAction>(RunnerKeyBindings.Default);
        saved.LoadFromFile(host);
        Assert.Empty(saved.GetForAction(RunnerAction.LoadState));
        Assert.Single(saved.GetForAction(RunnerAction.SaveState));
        Assert.DoesNotContain("F8", console.Dump());
    }

    [Fact]
    public void ConfirmTogglesOnlyTheFocusedControlOnRelease()
    {
        var first = new BelleCheckBox { Text = "First", RelativeSizeAxes = Axes.X };
        var second = new BelleCheckBox { Text = "Second", RelativeSizeAxes = Axes.X };
        start(new ControlsGame(new NavigableForm { Children = [first, second] }));

        console.Execute("key Enter");
        Assert.False(first.Current.Value || second.Current.Value);

        console.Execute("key Tab");
        host.Root.PressKey(InputKey.Enter);
        Assert.False(first.Current.Value);
        host.Root.ReleaseKey(InputKey.Enter);
        Assert.True(first.Current.Value);
        Assert.False(second.Current.Value);

        console.Execute("click Second");
        Assert.True(second.Current.Value);
    }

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

        console.Execute("click Alpha");
        console.Execute("wait 300");
        var popover = host.Root.ChildrenOfType<BellePopover>().Single();
        Assert.Equal(expected, popover.PopoverAnchor);

        console.Execute("key Escape");
        console.Execute("wait 300");
        Assert.DoesNotContain(host.Root.ChildrenOfType<BellePopover>(), p => p.State.Value == Visibility.Visible);
        Assert.Equal("Alpha", dropdown.Current.Value);

        console.Execute("click Alpha");
        console.Execute("wait 300");
        console.Execute("click Beta");
        Assert.Equal("Beta", dropdown.Current.Value);
        Assert.DoesNotContain(host.Root.ChildrenOfType<BellePopover>(), p => p.State.Value == Visibility.Visible);
    }

    /// <summary>
    /// The controls in the program's own nesting: key bindings, context menus, popovers.
    /// </summary>
    private partial class ControlsGame(Drawable content, IDialogContainer? dialogs = null) : osu.Framework.Game
    {
        private DependencyContainer dependencies = null!;

        protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
            => dependencies = new DependencyContainer(base.CreateChildDependencies(parent));

        [BackgroundDependencyLoader]
        private void load()
        {
            dependencies.Cache(new MLConfig(Host.Storage));
            dependencies.CacheAs(dialogs ?? new RecordingDialogs());
            Add(new GlobalKeyBindings
            {
                RelativeSizeAxes = Axes.Both,
                Child = new BelleContextMenuContainer
                {
                    Child = new MLPopoverContainer
                    {
                        RelativeSizeAxes = Axes.Both,
                        Child = content,
                    },
                },
            });
        }
    }

    private class RecordingDialogs : IDialogContainer
    {
        public int BindingDialogs;

        public void PushBinding(LocalisableString action, KeyCombination? current, Action<KeyCombination> onChange, Action? remove = null) => BindingDialogs++;
        public void Push(string title, params MLMenuItem[] buttons) => throw new NotSupportedException();
        public void Push(string title, string cancelText, params MLMenuItem[] buttons) => throw new NotSupportedException();
        public void PushYesNo(string title, string text, Action action) => throw new NotSupportedException();
        public void PushYesNo(string title, string text, Action action, string yes, string no) => throw new NotSupportedException();
        public void PushText(string title, string actionText, Action<string> action, string? text = null) => throw new NotSupportedException();
        public void PushImport(ImportHandler[] handlers) => throw new NotSupportedException();
    }
}
