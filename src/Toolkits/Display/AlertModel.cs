/*
 * Mirrors an alert's type and text, read from its Java object and kept in display snapshots, and
 * feeds them to one lazily built drawable. An alert has no canvas, so it gives no graphics context
 * and its flushes do nothing.
 */
using javax.microedition.lcdui;
using MahoLator.Game.Graphics.Lcdui;
using MahoLator.Game.Graphics.Lcdui.Screens;
using MahoLator.Game.Toolkits.Skia;
using MahoTrans.Abstractions;
using MahoTrans.Handles;
using MahoTrans.Runtime;
using Newtonsoft.Json;

namespace MahoLator.Game.Toolkits.Display;

public class AlertModel : DisplayableModelBase
{
    private DrawableAlert? drawable;

    [JsonProperty] public AlertTypeEnum AlertType;
    [JsonProperty] public string Text = string.Empty;

    public AlertModel(Reference javaModel, SkiaImageToolkit images) : base(javaModel, images) { }

    public override DrawableDisplayable GetOrCreateDrawable(JvmState jvmState)
    {
        // The drawable is built once and then reused, and later changes reach it through
        // TryRefresh instead of a rebuild.
        if (drawable != null)
            return drawable;

        drawable = new DrawableAlert(JavaModel);
        drawable.AlertType.Value = AlertType;
        drawable.Text.Value = Text;

        return drawable;
    }

    /// <summary>
    /// The alert reports the full display size, with no soft keys strip subtracted.
    /// </summary>
    public override int Width => FullscreenSize.Value.X;
    public override int Height => FullscreenSize.Value.Y;

    public override DisplayableType Type => DisplayableType.Alert;

    public override bool Fullscreen
    {
        // Only a setter exists, and any attempt to set fullscreen throws.
        set => throw new InvalidOperationException("Alert can't be fullscreen.");
    }

    /// <summary>
    /// A null alert text is shown as an empty string.
    /// </summary>
    public override void TryRefresh()
    {
        var jvm = JvmContext.Jvm;
        var alert = jvm.Resolve<Alert>(JavaModel);
        AlertType = alert.Type;
        Text = jvm.ResolveStringOrNull(alert.Text) ?? string.Empty;
        // Before the first GetOrCreateDrawable the values are only stored, and the new drawable
        // picks them up when it is built.
        if (drawable != null)
        {
            drawable.AlertType.Value = AlertType;
            drawable.Text.Value = Text;
        }
    }

    public override GraphicsHandle? TryGetGraphics() => null;

    public override void TryFlush()
    {
    }

    public override void TryFlush(int x, int y, int w, int h)
    {
    }

    public override void Dispose()
    {
    }
}
