using System.IO;
using System.Linq;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Graphics.Lists;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Input.Events;
using osuTK;
using osuTK.Input;

namespace MahoLator.Game.Graphics.Belle.Files;

public partial class BelleFileSelector : FileSelector
{
    /// <summary>
    /// Kept so LoadComplete can re-parent the listing flow that the base class put inside it.
    /// </summary>
    private MLScrollContainer scroll;

    protected override Drawable CreateHiddenToggleButton() => new BelleCheckBox
    {
        Width = 200,
        Text = "Show hidden files",
        Current = ShowHiddenItems,
    };

    protected override DirectorySelectorBreadcrumbDisplay CreateBreadcrumb()
        => new BelleDirectorySelectorBreadcrumbDisplay();

    protected override ScrollContainer<Drawable> CreateScrollContainer()
        => scroll = new MLScrollContainer(Direction.Vertical);

    protected override DirectoryListingFile CreateFileItem(FileInfo file)
        => new FileItem(file);

    protected override DirectorySelectorDirectory CreateDirectoryItem(DirectoryInfo directory, string displayName = null)
        => new BelleDirectoryItem(directory, displayName);

    protected override DirectorySelectorDirectory CreateParentDirectoryItem(DirectoryInfo directory)
        => new BelleParentDirectory(directory);

    protected override void LoadComplete()
    {
        // The cast assumes the scroll's single child is a FillFlowContainer. Removing with false
        // keeps the flow alive so it can be moved into the NavigableForm before base.LoadComplete
        // runs.
        var flow = (FillFlowContainer)scroll.Child;
        scroll.Remove(flow, false);
        scroll.Add(new NavigableForm
        {
            Child = flow,
        });

        // Rows are a fixed 30 high, and with no spacing they sit flush against each other.
        flow.Spacing = default;

        base.LoadComplete();
    }

    /// <summary>
    /// This expects a FillFlowContainer that holds at least one SpriteIcon. Anything else throws at
    /// the cast or at First().
    /// </summary>
    public static void ModifySizing(Drawable d)
    {
        var flow = (FillFlowContainer)d;
        flow.Margin = new MarginPadding(0);
        flow.Padding = new MarginPadding { Left = 5 };
        // The Y auto-size must be cleared first, otherwise the fixed Height cannot be applied.
        flow.AutoSizeAxes &= ~Axes.Y;
        flow.Height = 30;
        // The 24-unit icon fits inside the 30-unit row.
        flow.OfType<SpriteIcon>().First().Size = new Vector2(24);
    }

    private partial class FileItem : DirectoryListingFile
    {
        protected readonly BelleMultiFocusBody Body = new()
        {
            Depth = 1001,
        };

        public FileItem(FileInfo file)
            : base(file)
        {
        }

        protected override void LoadComplete()
        {
            // As with directory items, this runs before Body is added so that InternalChild still
            // has exactly one child.
            ModifySizing(InternalChild);

            AutoSizeAxes &= ~Axes.X;
            RelativeSizeAxes = Axes.X;
            Width = 1;

            AddInternal(Body);

            base.LoadComplete();
        }

        protected override IconUsage? Icon
        {
            get
            {
                // Extension includes the leading dot and keeps its case. The match is exact, so
                // ".PNG" falls through to the default icon.
                switch (File.Extension)
                {
                    case ".ogg":
                    case ".mp3":
                    case ".wav":
                    case ".m4a":
                    case ".opus":
                    case ".flac":
                        return FontAwesome.Regular.FileAudio;

                    case ".jpg":
                    case ".png":
                    case ".jpeg":
                        return FontAwesome.Regular.FileImage;

                    case ".mp4":
                    case ".avi":
                    case ".mov":
                    case ".flv":
                    case ".webm":
                        return FontAwesome.Regular.FileVideo;

                    case ".zip":
                        return FontAwesome.Regular.FileArchive;

                    case ".jar":
                    case ".jarr":
                    case ".jar0":
                        return FontAwesome.Brands.Java;

                    case ".cfg":
                        return FontAwesome.Solid.Cogs;

                    default:
                        return FontAwesome.Regular.File;
                }
            }
        }

        protected override SpriteText CreateSpriteText() => new SpriteText
        {
            Font = BelleFonts.LightNokiaSans,
        };

        public override bool AcceptsFocus => true;
        public override bool HandleNonPositionalInput => true;

        protected override void OnFocus(FocusEvent e)
        {
            Body.Focused.Value = true;
        }

        protected override void OnFocusLost(FocusLostEvent e)
        {
            Body.Focused.Value = false;
        }

        /// <summary>
        /// Key and gamepad handling matches BelleDirectoryItem: press state on down, click on
        /// release while focused.
        /// </summary>
        protected override bool OnKeyDown(KeyDownEvent e)
        {
            if (!HasFocus)
                return false;

            if (e.Key == Key.Enter)
            {
                Body.Pressed.Value = true;
                return true;
            }

            return false;
        }

        protected override void OnKeyUp(KeyUpEvent e)
        {
            if (e.Key == Key.Enter && HasFocus)
            {
                Body.Pressed.Value = false;
                TriggerClick();
            }
        }

        protected override bool OnJoystickPress(JoystickPressEvent e)
        {
            if (!HasFocus)
                return false;

            if (e.Button == osu.Framework.Input.JoystickButton.Button3)
            {
                Body.Pressed.Value = true;
                return true;
            }

            return false;
        }

        protected override void OnJoystickRelease(JoystickReleaseEvent e)
        {
            if (e.Button == osu.Framework.Input.JoystickButton.Button3 && HasFocus)
            {
                Body.Pressed.Value = false;
                TriggerClick();
            }
        }
    }
}
