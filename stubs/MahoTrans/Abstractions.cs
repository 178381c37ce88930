// Stands in for the JVM library: the toolkit interfaces the program implements, and their data types.
using MahoTrans.Handles;
using MahoTrans.Runtime;

namespace MahoTrans.Abstractions;

public interface IToolkit;

public abstract class Clock : IToolkit
{
    /// <summary>CLR ticks one bunch of 1024 cycles stands for.</summary>
    public long TicksPerCycleStep { get; protected set; }

    public abstract void Init();
    public abstract long GetCurrentMs(long currentTick);
    public abstract long GetCurrentJvmMs(long currentTick);
    public abstract long GetCurrentClrTicks(long currentCycle);
    public abstract long GetPassedClrTicks(long currentCycle);
}

public interface ISystem : IToolkit
{
    void PrintException(Reference t);
    void PrintOut(byte b);
    void PrintErr(byte b);
    string? GetProperty(string name);
    string TimeZone { get; }
}

public interface IDisplay : IToolkit
{
    DisplayableHandle Register(Reference displayable);
    void Release(DisplayableHandle handle);
    void SetCurrent(DisplayableHandle handle);
    void SetNullCurrent();
    int GetWidth(DisplayableHandle handle);
    int GetHeight(DisplayableHandle handle);
    DisplayableType GetType(DisplayableHandle handle);
    void SetFullscreen(DisplayableHandle handle, bool state);
    void SetTitle(DisplayableHandle handle, string title);
    void CommandsUpdated(DisplayableHandle handle, List<Reference> commands, Reference selectCommand);
    void TickerUpdated();
    void ContentUpdated(DisplayableHandle handle);
    void Flush(DisplayableHandle handle);
    void Flush(DisplayableHandle handle, int x, int y, int width, int height);
    GraphicsHandle GetGraphics(DisplayableHandle handle);
    void ItemUpdated(DisplayableHandle displayable, Reference item);
    void FocusItem(DisplayableHandle displayable, Reference item);
}

public interface IMedia : IToolkit
{
    void PlayTone(int note, int duration, int volume);
    MediaHandle Create(ReadOnlySpan<sbyte> data, string contentType, Reference callbacks);
    MediaHandle Create(string mrl, Reference callbacks);
    string[] GetSupportedContentTypes(string protocol);
    string[] GetSupportedProtocols(string contentType);
    void Prefetch(MediaHandle media);
    void Dispose(MediaHandle media);
    string GetContentType(MediaHandle media);
    void Start(MediaHandle media);
    void Stop(MediaHandle media);
    long? GetDuration(MediaHandle media);
    long? GetTime(MediaHandle media);
    long SetTime(MediaHandle media, long time);
    void SetLoopCount(MediaHandle media, int count);
    MediaControls GetAvailableControls(MediaHandle media);
    int GetVolume(MediaHandle media);
    void SetVolume(MediaHandle media, int value);
    bool GetMute(MediaHandle media);
    void SetMute(MediaHandle media, bool value);
    long GetStopTime(MediaHandle media);
    void SetStopTime(MediaHandle media, long time);
    int GetRate(MediaHandle media);
    void SetRate(MediaHandle media, int rate);
    int MinRate { get; }
    int MaxRate { get; }
}

public interface IRecordStore : IToolkit
{
    string[] ListStores();
    bool OpenStore(string name, bool createIfNotExists);
    void CloseStore(string name);
    bool DeleteStore(string name);
    int AddRecord(string name, ReadOnlySpan<byte> data);
    bool DeleteRecord(string name, int id);
    int GetSize(string name);
    int? GetSize(string name, int id);
    byte[]? GetRecord(string name, int id);
    bool SetRecord(string name, int id, ReadOnlySpan<byte> data);
    int GetNextId(string name);
    int GetCount(string name);
    int[] GetAllRecordIds(string name);
    int AvailableMemory { get; }
}

public interface ILoadLogger : IToolkit
{
    void Log(LoadIssueType type, string className, string message);
    void ReportLinkProgress(int num, int total, string name);
    void ReportCompileProgress(int num, int total, string name);
}

public interface IAmsCallbacks : IToolkit
{
    void MidletPaused();
    void AskForResume();
    void Exited(int code);
    void PlatformRequest(string url);
}

/// <summary>Image slot: the MIDlet's images and the graphics drawing on them.</summary>
public interface IImageManager : IToolkit
{
    ImageHandle CreateBuffer(int width, int height);
    ImageHandle CreateBitmap(ReadOnlySpan<sbyte> file);
    ImageHandle CreateBitmap(int[] argb, int width, int height, bool alpha);
    ImageHandle CreateCopy(ImageHandle image);
    void ReleaseImage(ImageHandle image);
    int GetWidth(ImageHandle image);
    int GetHeight(ImageHandle image);
    bool IsMutable(ImageHandle image);
    void CopyRgb(ImageHandle image, int[] target, int offset, int scanlength, int x, int y, int width, int height);
    GraphicsHandle GetGraphics(ImageHandle image);
    IGraphics ResolveGraphics(GraphicsHandle graphics);
    void ReleaseGraphics(GraphicsHandle graphics);
}

/// <summary>Fonts slot: text metrics.</summary>
public interface IFontManager : IToolkit
{
    int GetFontHeight(FontSize size);
    int GetBaseline(FontSize size);
    int GetStringWidth(string text, FontStyle style, FontSize size);
}

/// <summary>A drawing context handed out through GraphicsHandle; colours are 0xAARRGGBB.</summary>
public interface IGraphics
{
    GraphicsClip Clip { get; set; }
    uint DrawColor { get; set; }
    void DrawLine(int x1, int y1, int x2, int y2);
    void DrawRect(int x, int y, int width, int height);
    void FillRect(int x, int y, int width, int height);
    void DrawRoundRect(int x, int y, int width, int height, int arcWidth, int arcHeight);
    void FillRoundRect(int x, int y, int width, int height, int arcWidth, int arcHeight);
    void DrawArc(int x, int y, int width, int height, int startAngle, int arcAngle);
    void FillArc(int x, int y, int width, int height, int startAngle, int arcAngle);
    void FillTriangle(int x1, int y1, int x2, int y2, int x3, int y3);
    void DrawString(string text, int x, int y, GraphicsAnchor anchor, FontStyle style, FontSize size);
    void DrawImage(ImageHandle image, int x, int y, GraphicsAnchor anchor);
    void DrawRegion(ImageHandle image, int xSrc, int ySrc, int width, int height, SpriteTransform transform, int xDst, int yDst, GraphicsAnchor anchor);
    void DrawRgb(int[] rgb, int offset, int scanlength, int x, int y, int width, int height, bool alpha);
}

[Flags]
public enum GraphicsAnchor
{
    HCenter = 1,
    VCenter = 2,
    Left = 4,
    Right = 8,
    Top = 16,
    Bottom = 32,
}

public enum SpriteTransform
{
    None = 0,
    MirrorRot180 = 1,
    Mirror = 2,
    Rot180 = 3,
    MirrorRot270 = 4,
    Rot90 = 5,
    Rot270 = 6,
    MirrorRot90 = 7,
}

public enum FontSize
{
    Medium = 0,
    Small = 8,
    Large = 16,
}

[Flags]
public enum FontStyle
{
    Plain = 0,
    Bold = 1,
    Italic = 2,
    Underlined = 4,
}

/// <summary>Debug log of the JVM: events by category and thrown or caught Java exceptions.</summary>
public interface ILogger : IToolkit
{
    void LogEvent(EventCategory category, string message);
    void LogExceptionThrow(Reference t);
    void LogExceptionCatch(Reference t);
}

/// <summary>Told of every object the heap takes in.</summary>
public interface IHeapDebugger : IToolkit
{
    void ObjectCreated(Reference obj);
}

public enum DisplayableType
{
    Canvas,
    GameCanvas,
    Form,
    TextBox,
    List,
    Alert,
    FullscreenCanvas = GameCanvas,
}

public enum EventCategory
{
    Loader,
    Threading,
    Events,
    Gc,
    Profiler,
}

public enum MTLogLevel
{
    Inform,
    Warn,
    Fail,
    Info = Inform,
    Warning = Warn,
    Error = Fail,
}

public enum LoadIssueType
{
    BrokenResource,
    RemovedByJump,
    ClassWarning,
}

public enum MediaControls
{
}

public readonly record struct LogMsg(LoadIssueType Type, string ClassName, string Message)
{
    public MTLogLevel Level => Type is LoadIssueType.BrokenResource or LoadIssueType.ClassWarning ? MTLogLevel.Warn : MTLogLevel.Inform;
}

public struct GraphicsClip
{
    public int X, Y, Width, Height;

    public GraphicsClip(int x, int y, int width, int height)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
    }
}
