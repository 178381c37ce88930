using Newtonsoft.Json;
using osu.Framework.Allocation;
using osu.Framework.Logging;
using osu.Framework.Platform;

namespace MahoLator.Game.Input;

/// <summary>
/// The stored keyboard layouts, one JSON file each under "layouts", plus the read-only built-in
/// Nokia layout, which always exists and is listed first.
/// </summary>
public class MIDletLayoutsManager : IDependencyInjectionCandidate
{
    [Resolved]
    private GameHost host { get; set; } = null!;

    private readonly Dictionary<Guid, MIDletKeyboardLayout> layouts = new();

    private Storage storage => host.Storage.GetStorageForDirectory("layouts");

    /// <summary>
    /// Rereads every layout from storage; a file that can't be read is skipped.
    /// </summary>
    public void Load()
    {
        layouts.Clear();
        foreach (var file in storage.GetFiles(string.Empty, "*.json"))
        {
            try
            {
                using var reader = new StreamReader(storage.GetStream(file, FileAccess.Read, FileMode.Open));
                var layout = JsonConvert.DeserializeObject<MIDletKeyboardLayout>(reader.ReadToEnd());
                if (layout != null && !layout.Locked)
                    layouts[layout.Id] = layout;
            }
            catch (Exception e)
            {
                Logger.Error(e, $"Keyboard layout {file} could not be read");
            }
        }
    }

    public LayoutDescriptor[] GetAll() => layouts.Values.OrderBy(x => x.LayoutName)
        .Select(x => new LayoutDescriptor(x.Id, x.LayoutName))
        .Prepend(new LayoutDescriptor(BuiltinLayouts.NokiaLayoutGuid, BuiltinLayouts.Nokia.LayoutName))
        .ToArray();

    /// <summary>
    /// A missing layout falls back to the first stored one, or to the built-in one when none is
    /// stored; the status tells which happened.
    /// </summary>
    public (MIDletKeyboardLayout, LayoutGetStatus) GetLayout(Guid id)
    {
        if (id == BuiltinLayouts.NokiaLayoutGuid)
            return (BuiltinLayouts.Nokia, LayoutGetStatus.Found);
        if (layouts.TryGetValue(id, out var layout))
            return (layout, LayoutGetStatus.Found);

        var first = layouts.Values.OrderBy(x => x.LayoutName).FirstOrDefault();
        return first == null ? (BuiltinLayouts.Nokia, LayoutGetStatus.ReturnedLocked) : (first, LayoutGetStatus.ReturnedFirst);
    }

    public MIDletKeyboardLayout AddEmpty(string name) => add(new MIDletKeyboardLayout(Guid.NewGuid(), name));

    public MIDletKeyboardLayout DupNokia(string name) => add(copy(BuiltinLayouts.Nokia, name));

    public MIDletKeyboardLayout Dup(Guid id)
    {
        var source = GetLayout(id).Item1;
        return add(copy(source, $"{source.LayoutName} (copy)"));
    }

    /// <summary>
    /// The built-in layout can't be deleted; the call is ignored for it.
    /// </summary>
    public void Delete(Guid id)
    {
        if (!layouts.Remove(id))
            return;

        storage.Delete(fileName(id));
    }

    /// <summary>
    /// The built-in layout is never saved, so edits made to a copy of it are dropped.
    /// </summary>
    public void Save(Guid id)
    {
        if (!layouts.TryGetValue(id, out var layout))
            return;

        using var writer = new StreamWriter(storage.GetStream(fileName(id), FileAccess.Write, FileMode.Create));
        writer.Write(JsonConvert.SerializeObject(layout, Formatting.Indented));
    }

    private MIDletKeyboardLayout add(MIDletKeyboardLayout layout)
    {
        layouts[layout.Id] = layout;
        Save(layout.Id);
        return layout;
    }

    private static MIDletKeyboardLayout copy(MIDletKeyboardLayout source, string name)
    {
        var layout = JsonConvert.DeserializeObject<MIDletKeyboardLayout>(JsonConvert.SerializeObject(source))!;
        return new MIDletKeyboardLayout(Guid.NewGuid(), name)
        {
            Keys = layout.Keys,
            Bindings = layout.Bindings,
            PhysicalLayout = layout.PhysicalLayout,
        };
    }

    private static string fileName(Guid id) => $"{id}.json";

    /// <summary>
    /// Shown by dropdowns through ToString, which gives the name.
    /// </summary>
    public readonly record struct LayoutDescriptor(Guid Id, string Name)
    {
        public override string ToString() => Name;
    }

    public enum LayoutGetStatus
    {
        Found,
        ReturnedFirst,
        ReturnedLocked,
    }
}
