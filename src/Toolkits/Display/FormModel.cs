/*
 * Screen model for a Java Form that mirrors the form's item references into the Items bindable,
 * which the lazily created form drawable binds to. TryRefresh reads the form through
 * JvmContext.Jvm, so that must be set, and its new array reaches the drawable through the binding.
 * The model supplies no graphics, and flushing does nothing.
 */
using System;
using JetBrains.Annotations;
using MahoLator.Game.Graphics.Lcdui;
using MahoLator.Game.Graphics.Lcdui.Screens;
using MahoLator.Game.Toolkits.Skia;
using MahoTrans.Abstractions;
using MahoTrans.Handles;
using MahoTrans.Runtime;
using Newtonsoft.Json;
using osu.Framework.Bindables;

namespace MahoLator.Game.Toolkits.Display;

[PublicAPI]
public class FormModel : DisplayableModelBase
{
    [JsonIgnore] private DrawableForm? drawable;

    /// <summary>
    /// Written to display snapshots, so restored forms keep their last item list.
    /// </summary>
    [JsonProperty] public Bindable<Reference[]?> Items = new(null);

    public FormModel(Reference javaModel, SkiaImageToolkit images) : base(javaModel, images) { }

    public override DrawableDisplayable GetOrCreateDrawable(JvmState jvmState)
    {
        if (drawable != null)
            return drawable;

        drawable = new DrawableForm(JavaModel);
        drawable.Items.BindTo(Items);

        return drawable;
    }

    public override int Width => FullscreenSize.Value.X;
    public override int Height => FullscreenSize.Value.Y;

    public override DisplayableType Type => DisplayableType.Form;

    public override bool Fullscreen
    {
        set => throw new InvalidOperationException("Alert can't be fullscreen.");
    }

    public override void TryRefresh()
    {
        var form = JvmContext.Jvm.Resolve<javax.microedition.lcdui.Form>(JavaModel);
        Items.Value = form.Items.ToArray();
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
