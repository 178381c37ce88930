// Stands in for the JVM library: the holder through which the JVM reaches every toolkit.
using MahoTrans.Abstractions;

namespace MahoTrans;

public class ToolkitCollection
{
    public ToolkitCollection(ISystem system, Clock clock, IImageManager images, IFontManager fonts, IDisplay display, IRecordStore recordStore, IMedia media)
    {
        System = system;
        Clock = clock;
        Images = images;
        Fonts = fonts;
        Display = display;
        RecordStore = recordStore;
        Media = media;
    }

    public ISystem System { get; }
    public Clock Clock { get; }
    public IImageManager Images { get; }
    public IFontManager Fonts { get; }
    public IDisplay Display { get; }
    public IRecordStore RecordStore { get; }
    public IMedia Media { get; }
    public IAmsCallbacks AmsCallbacks { get; set; } = null!;
    public ILogger? Logger { get; set; }
    public ILoadLogger? LoadLogger { get; set; }
    public IHeapDebugger? HeapDebugger { get; set; }
}
