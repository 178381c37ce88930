using MahoLator.Game.Graphics.Lcdui;
using MahoLator.Game.Models;
using MahoLator.Game.Toolkits.Skia;
using MahoTrans.Abstractions;
using MahoTrans.Handles;
using MahoTrans.Runtime;
using Newtonsoft.Json;
using osu.Framework.Bindables;
using osu.Framework.Graphics.Primitives;

namespace MahoLator.Game.Toolkits.Display;

/// <summary>
/// The program's side of a Java displayable. Only members marked [JsonProperty] go into display
/// snapshots; the Java reference is given again when a model is rebuilt.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public abstract class DisplayableModelBase : IDisposable
{
    protected readonly SkiaImageToolkit Images;

    public Reference JavaModel { get; }

    [JsonProperty] public string? Title { get; set; }
    [JsonProperty] public MLCommand[]? Commands { get; set; }
    [JsonProperty] public MLCommand? ImplicitSelectCommand { get; set; }

    /// <summary>
    /// The size the Java side was last told of, so a switch sends a resize only when it changed.
    /// </summary>
    [JsonProperty] public Vector2I LastFullscreenSize { get; set; }

    /// <summary>
    /// Size of the whole display, bound to the display manager's size.
    /// </summary>
    public readonly Bindable<Vector2I> FullscreenSize = new();

    protected DisplayableModelBase(Reference javaModel, SkiaImageToolkit images)
    {
        JavaModel = javaModel;
        Images = images;
    }

    public void BindSize(Bindable<Vector2I> size) => FullscreenSize.BindTo(size);

    public abstract DisplayableType Type { get; }
    public abstract int Width { get; }
    public abstract int Height { get; }
    public abstract bool Fullscreen { set; }

    public abstract DrawableDisplayable GetOrCreateDrawable(JvmState jvmState);

    /// <summary>
    /// Reads the Java object again; needs a JvmContext on the calling thread.
    /// </summary>
    public abstract void TryRefresh();

    public abstract GraphicsHandle? TryGetGraphics();
    public abstract void TryFlush();
    public abstract void TryFlush(int x, int y, int w, int h);
    public abstract void Dispose();
}
