// Stand-in for the engine's directory and file selectors: real listings of the file system, one clickable row per entry.
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using osu.Framework.Localisation;
using osuTK;

namespace osu.Framework.Graphics.UserInterface;

public abstract partial class DirectorySelector : CompositeDrawable
{
    /// <summary>The listed directory; null lists the drives.</summary>
    public readonly Bindable<DirectoryInfo> CurrentPath = new();

    public readonly BindableBool ShowHiddenItems = new();

    private readonly string initialPath;
    private FillFlowContainer flow;

    protected DirectorySelector(string initialPath = null)
    {
        this.initialPath = initialPath;
    }

    protected abstract ScrollContainer<Drawable> CreateScrollContainer();

    protected abstract DirectorySelectorBreadcrumbDisplay CreateBreadcrumb();

    protected abstract Drawable CreateHiddenToggleButton();

    protected abstract DirectorySelectorDirectory CreateDirectoryItem(DirectoryInfo directory, string displayName = null);

    protected abstract DirectorySelectorDirectory CreateParentDirectoryItem(DirectoryInfo directory);

    [BackgroundDependencyLoader]
    private void load()
    {
        var breadcrumb = CreateBreadcrumb();
        breadcrumb.CurrentDirectory.BindTo(CurrentPath);
        var toggle = CreateHiddenToggleButton();
        toggle.Anchor = toggle.Origin = Anchor.TopRight;
        var scroll = CreateScrollContainer();
        scroll.RelativeSizeAxes = Axes.Both;
        scroll.Child = flow = new FillFlowContainer { RelativeSizeAxes = Axes.X, AutoSizeAxes = Axes.Y, Direction = FillDirection.Vertical };

        InternalChildren =
        [
            new Container { RelativeSizeAxes = Axes.X, Height = 40, Children = [breadcrumb, toggle] },
            new Container { RelativeSizeAxes = Axes.Both, Padding = new MarginPadding { Top = 40 }, Child = scroll },
        ];
        CurrentPath.Value = new DirectoryInfo(initialPath ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();
        CurrentPath.BindValueChanged(_ => refresh());
        ShowHiddenItems.BindValueChanged(_ => refresh(), true);
    }

    private void refresh()
    {
        flow.Clear();
        var dir = CurrentPath.Value;

        if (dir == null)
        {
            foreach (var drive in DriveInfo.GetDrives())
                flow.Add(CreateDirectoryItem(drive.RootDirectory, drive.Name));
            return;
        }

        flow.Add(CreateParentDirectoryItem(dir.Parent));

        try
        {
            foreach (var sub in dir.GetDirectories().OrderBy(d => d.Name))
                if (ShowHiddenItems.Value || !sub.Attributes.HasFlag(FileAttributes.Hidden)) flow.Add(CreateDirectoryItem(sub));
            foreach (var item in CreateFileItems(dir))
                flow.Add(item);
        }
        catch (Exception e) when (e is UnauthorizedAccessException or IOException)
        {
            flow.Add(new SpriteText { Text = "Can't list this directory" });
        }
    }

    protected virtual IEnumerable<Drawable> CreateFileItems(DirectoryInfo directory) => [];
}

public abstract partial class FileSelector : DirectorySelector
{
    public readonly Bindable<FileInfo> CurrentFile = new();

    private readonly string[] validFileExtensions;

    protected FileSelector(string initialPath = null, string[] validFileExtensions = null)
        : base(initialPath)
    {
        this.validFileExtensions = validFileExtensions ?? [];
    }

    protected abstract DirectoryListingFile CreateFileItem(FileInfo file);

    protected override IEnumerable<Drawable> CreateFileItems(DirectoryInfo directory) => directory.GetFiles().OrderBy(f => f.Name)
        .Where(f => (ShowHiddenItems.Value || !f.Attributes.HasFlag(FileAttributes.Hidden))
                    && (validFileExtensions.Length == 0 || validFileExtensions.Contains(f.Extension)))
        .Select(CreateFileItem);
}

/// <summary>One row of a listing: an icon and a name in a fill flow; clicking it runs <see cref="Select"/>.</summary>
public abstract partial class DirectorySelectorItem : CompositeDrawable
{
    private readonly string displayName;

    protected DirectorySelectorItem(string displayName)
    {
        this.displayName = displayName;
        AutoSizeAxes = Axes.Both;
    }

    protected abstract IconUsage? Icon { get; }

    protected virtual bool Hidden => false;

    protected virtual SpriteText CreateSpriteText() => new SpriteText();

    protected abstract void Select();

    [BackgroundDependencyLoader]
    private void load()
    {
        var text = CreateSpriteText();
        text.Text = displayName;
        text.Anchor = text.Origin = Anchor.CentreLeft;
        InternalChild = new FillFlowContainer
        {
            AutoSizeAxes = Axes.Both,
            Direction = FillDirection.Horizontal,
            Spacing = new Vector2(5, 0),
            Children = [new SpriteIcon { Icon = Icon ?? default, Size = new Vector2(16), Anchor = Anchor.CentreLeft, Origin = Anchor.CentreLeft }, text],
        };
        ApplyHiddenState();
    }

    protected virtual void ApplyHiddenState()
    {
        if (Hidden) Alpha = 0.5f;
    }

    public bool TriggerClick()
    {
        Select();
        return true;
    }

    protected override bool OnClick(ClickEvent e) => TriggerClick();
}

public abstract partial class DirectorySelectorDirectory : DirectorySelectorItem
{
    protected readonly DirectoryInfo Directory;

    protected DirectorySelectorDirectory(DirectoryInfo directory, string displayName = null)
        : base(displayName ?? directory?.Name ?? string.Empty)
    {
        Directory = directory;
    }

    protected override bool Hidden => Directory?.Attributes.HasFlag(FileAttributes.Hidden) == true;

    protected override void Select()
    {
        var path = FindClosestParent<DirectorySelector>()?.CurrentPath;
        if (path != null) path.Value = Directory;
    }
}

public abstract partial class DirectoryListingFile : DirectorySelectorItem
{
    protected readonly FileInfo File;

    protected DirectoryListingFile(FileInfo file)
        : base(file.Name)
    {
        File = file;
    }

    protected override bool Hidden => File.Attributes.HasFlag(FileAttributes.Hidden);

    protected override void Select()
    {
        var file = FindClosestParent<FileSelector>()?.CurrentFile;
        if (file != null) file.Value = File;
    }
}

/// <summary>The path of the current directory as a row of clickable items, the root first.</summary>
public abstract partial class DirectorySelectorBreadcrumbDisplay : CompositeDrawable
{
    public readonly Bindable<DirectoryInfo> CurrentDirectory = new();

    private readonly FillFlowContainer flow;

    protected DirectorySelectorBreadcrumbDisplay()
    {
        RelativeSizeAxes = Axes.X;
        AutoSizeAxes = Axes.Y;
        InternalChild = flow = new FillFlowContainer { RelativeSizeAxes = Axes.X, AutoSizeAxes = Axes.Y, Direction = FillDirection.Full, Spacing = new Vector2(5) };
    }

    protected abstract DirectorySelectorDirectory CreateRootDirectoryItem();

    protected abstract DirectorySelectorDirectory CreateDirectoryItem(DirectoryInfo directory, LocalisableString? displayName = null);

    protected override void LoadComplete()
    {
        base.LoadComplete();
        CurrentDirectory.BindValueChanged(e =>
        {
            flow.Clear();
            flow.Add(CreateRootDirectoryItem());
            var chain = new List<DirectoryInfo>();
            for (var d = e.NewValue; d != null; d = d.Parent) chain.Insert(0, d);
            foreach (var d in chain) flow.Add(CreateDirectoryItem(d, d.Parent == null ? d.FullName : d.Name));
        }, true);
    }
}
