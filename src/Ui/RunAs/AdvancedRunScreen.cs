/*
 * Builds a form for starting a MIDlet with non-default settings and turns the chosen options into
 * a MIDletIntent that is handed to a LoaderScreen. Checkboxes and radio groups write into
 * bindables held by the screen. The two import handlers fill recordStore or timelineData from a
 * chosen file and switch the matching radio to FromFile. advancedRun reads all of this state only
 * when Run is pressed, so imports can come in any order before that.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Models;
using MahoLator.Game.Ui.Loader;
using MahoTrans.ToolkitImpls.Rms;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Logging;

namespace MahoLator.Game.Ui.RunAs;

public partial class AdvancedRunScreen : ScreenWithHeader
{
    private readonly DatabasedMIDletInfo midlet;

    public AdvancedRunScreen(DatabasedMIDletInfo midlet)
    {
        this.midlet = midlet;
    }

    /// <summary>
    /// Read each time Title is used, so it follows the current value of DisplayableName.
    /// </summary>
    protected override string Title => midlet.DisplayableName.Value;

    #region Elements & bindables

    /// <summary>
    /// Defaults are to run without stopping, with no heap tracing, a storage-based record store and
    /// an empty timeline.
    /// </summary>
    private readonly Bindable<bool> stopAtBegin = new(false);
    private readonly Bindable<bool> traceHeap = new(false);
    private readonly Bindable<RecordSource> rms = new(RecordSource.StorageBased);
    private readonly Bindable<TimelineSource> timeline = new(TimelineSource.StartWithEmpty);

    /// <summary>
    /// Shows the path of the last successfully imported record store dump, in place of the default
    /// message.
    /// </summary>
    private readonly SpriteText mlrsName = new SpriteText
    {
        Text = "MLRS file not provided.", RelativeSizeAxes = Axes.X, AllowMultiline = true, Margin = new MarginPadding { Bottom = 5 }
    };

    private readonly SpriteText mltlName = new SpriteText
    {
        RelativeSizeAxes = Axes.X, AllowMultiline = true, Text = "MLTL file not provided."
    };

    /// <summary>
    /// Both stay null until an import handler assigns them, and advancedRun refuses FromFile while
    /// the matching one is null.
    /// </summary>
    private byte[]? timelineData;
    private VirtualRms? recordStore;

    #endregion

    [Resolved]
    private IGlobalPerformer globalPerformer { get; set; } = null!;

    [Resolved]
    private IToastsContainer toasts { get; set; } = null!;

    [BackgroundDependencyLoader]
    private void load()
    {
        // The radio groups get bound copies, so a selection made in the form and the writes to rms
        // and timeline by the import handlers stay in sync.
        Content.Child = new NavigableForm
        {
            new BelleSection
            {
                Text = "Advanced run options",
                Children = new Drawable[]
                {
                    new TextFlowContainer { RelativeSizeAxes = Axes.X, AutoSizeAxes = Axes.Y, Text = "These options allow you to configure JVM internals or repeat previous run." },
                    new BelleCheckBox { RelativeSizeAxes = Axes.X, Text = "Stop debugger at first instruction", Current = stopAtBegin },
                    new BelleCheckBox { RelativeSizeAxes = Axes.X, Text = "Trace heap operations", Current = traceHeap },
                    new BelleRadioGroup<RecordSource>(rms.GetBoundCopy()) { Label = "Record store type" },
                    mlrsName,
                    new BelleRadioGroup<TimelineSource>(timeline.GetBoundCopy()) { Label = "Timeline source" },
                    mltlName,
                    new BelleButtonTabbableWrapper("Run", advancedRun) { Margin = new MarginPadding { Top = 20 }, RelativeSizeAxes = Axes.X, Height = 40 }
                }
            }
        };
    }

    private void advancedRun()
    {
        // Stopping at the first instruction is expressed as AutoJvmRun being false. The store and
        // the timeline are filled in below.
        var intent = new MIDletIntent(midlet.Detach())
        {
            HeapTracing = traceHeap.Value,
            AutoJvmRun = !stopAtBegin.Value
        };

        // The record store is checked before the timeline. With FromFile chosen for both and
        // nothing imported, only the record store toast appears and nothing is launched.
        switch (rms.Value)
        {
            case RecordSource.StorageBased:
                // StorageBased gives the intent no store object, unlike the two in-memory choices.
                intent.RecordStore = null;
                break;

            case RecordSource.TempInMem:
                // Each run gets a new, empty in-memory store.
                intent.RecordStore = new VirtualRms();
                break;

            case RecordSource.FromFile:
                // FromFile can be selected before any import. The toast and early return leave the
                // screen unchanged, so the user can import the file and press Run again.
                if (recordStore == null)
                {
                    toasts.Push(ToastType.Info, "Record store dump not loaded. Import its file.");
                    return;
                }

                // Each run gets a copy of the imported store, so a second run from this screen
                // starts from the dump as imported.
                intent.RecordStore = recordStore.TakeSnapshot();
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        switch (timeline.Value)
        {
            case TimelineSource.StartWithEmpty:
                intent.TimelineBlob = null;
                break;

            case TimelineSource.FromFile:
                if (timelineData == null)
                {
                    toasts.Push(ToastType.Info, "Timeline file not loaded. Import it.");
                    return;
                }

                intent.TimelineBlob = timelineData;
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        // Reached only when both switches have filled in the intent without returning early.
        globalPerformer.RunFromMenu(ss => ss.Push(new LoaderScreen(intent)));
    }

    public override ImportHandler[] GetImportHandlers() =>
    [
        new ImportHandler(".mlrs", "Record store dump", x =>
        {
            try
            {
                // The stream is disposed when the handler body ends, after the dump has been read.
                using var stream = File.Open(x, FileMode.Open, FileAccess.Read);
                recordStore = VirtualRmsUtils.Read(stream);
                // The selection and label change only after Read returns. If opening or reading
                // throws, the earlier store, selection and path stay as they were.
                rms.Value = RecordSource.FromFile;
                mlrsName.Text = x;
            }
            catch (Exception e)
            {
                toasts.Push(ToastType.Error, "Could not read record store file.");
                Logger.Error(e, "Failed to read MLRS");
            }
        }),
        new ImportHandler(".mltl", "Timeline", x =>
        {
            try
            {
                using var stream = File.Open(x, FileMode.Open, FileAccess.Read);
                // The bytes are kept, the radio switched and the path shown only after the whole
                // file has been read without error.
                timelineData = stream.ReadAllBytesToArray();
                timeline.Value = TimelineSource.FromFile;
                mltlName.Text = x;
            }
            catch (Exception e)
            {
                toasts.Push(ToastType.Error, "Could not read timeline file.");
                Logger.Error(e, "Failed to read MLTL");
            }
        }),
    ];
}
