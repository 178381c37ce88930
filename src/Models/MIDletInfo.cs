using MahoLator.Game.IO;
using MahoTrans.Runtime.Config;
using Newtonsoft.Json;
using osu.Framework.Bindables;
using osu.Framework.Platform;

namespace MahoLator.Game.Models;

/// <summary>
/// One MIDlet's stored settings. Editable settings are bindables, so setup screens bind to them
/// directly; the identity strings come from the JAR manifest at import.
/// </summary>
public abstract class MIDletInfo
{
    public string JarSHA1 { get; set; } = string.Empty;
    public string JarPath { get; set; } = string.Empty;
    public string Vendor { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public string MIDletName { get; set; } = string.Empty;

    /// <summary>
    /// Dotted Java name of the MIDlet class.
    /// </summary>
    public string MIDletClass { get; set; } = string.Empty;

    /// <summary>
    /// File name of the icon copied into local storage at import; null when the JAR has none.
    /// </summary>
    public string? IconName { get; set; }

    public Bindable<string> DisplayableName { get; } = new(string.Empty);

    /// <summary>
    /// Guid.Empty means no layout was chosen yet.
    /// </summary>
    public Bindable<Guid> Layout { get; } = new(Guid.Empty);

    public BindableInt ScreenWidth { get; } = new(240) { MinValue = 1, MaxValue = 8192 };
    public BindableInt ScreenHeight { get; } = new(320) { MinValue = 1, MaxValue = 8192 };
    public BindableInt SoftKeysPanelHeight { get; } = new(30) { MinValue = 0, MaxValue = 500 };
    public BindableFloat DisplayScale { get; } = new(1f) { MinValue = 0.25f, MaxValue = 4f, Precision = 0.05f };
    public Bindable<DisplayBehaviour> DisplayBehaviour { get; } = new(Models.DisplayBehaviour.ConstantSize);

    public Bindable<LcduiFont> Font { get; } = new(LcduiFont.NokiaSans);
    public BindableInt FontSizeLarge { get; } = new(22) { MinValue = 1, MaxValue = 200 };
    public BindableInt FontSizeMedium { get; } = new(18) { MinValue = 1, MaxValue = 200 };
    public BindableInt FontSizeSmall { get; } = new(14) { MinValue = 1, MaxValue = 200 };
    public Bindable<GraphicsFlow> GraphicsFlow { get; } = new();

    public Bindable<AllocatorBehaviourOnOverflow> OnOverflow { get; } = new();
    public Bindable<MissingThingsHandling> OnMissing { get; } = new();
    public Bindable<CompilationMode> Compilation { get; } = new(CompilationMode.Disabled);

    public Bindable<ClockToolkit> Clock { get; } = new(ClockToolkit.RealTime);

    /// <summary>
    /// CLR ticks at JVM start; the default is 01.01.2010 00:00.
    /// </summary>
    public BindableLong StartingTick { get; } = new(new DateTime(2010, 1, 1).Ticks) { MinValue = 0, MaxValue = DateTime.MaxValue.Ticks };

    /// <summary>
    /// CLR ticks per 1024 JVM cycles; the default gives 60 bunches a second.
    /// </summary>
    public BindableInt TicksPerCycle { get; } = new(166667) { MinValue = 0 };

    /// <summary>
    /// Only the strict clock makes runs reproducible, so it alone switches strict mode on.
    /// </summary>
    [JsonIgnore]
    public bool StrictMode => Clock.Value == ClockToolkit.Strict;

    /// <summary>
    /// An independent copy for one run: edits to it never reach this entry.
    /// </summary>
    public RuntimeMIDletInfo Detach()
    {
        var copy = new RuntimeMIDletInfo();
        JsonConvert.PopulateObject(JsonConvert.SerializeObject(this), copy);
        return copy;
    }

    /// <summary>
    /// Per-JAR data folder, midlets/&lt;JarSHA1&gt;.
    /// </summary>
    public Storage GetDirectory(GameHost host) => StorageStructure.GetMIDletFolder(this, host);
}
