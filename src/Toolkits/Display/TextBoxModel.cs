/*
 * Screen model for a Java TextBox; TryRefresh needs JvmContext.Jvm set and copies the box's
 * content and maximum size from the Java object. MaxLength and CaretPosition are bindables that
 * the drawable binds to. Text is a plain string, so it is pushed to the drawable by hand, both
 * when the drawable is first created and on every refresh that finds one.
 */
using System;
using MahoLator.Game.Graphics.Lcdui;
using MahoLator.Game.Graphics.Lcdui.Screens;
using MahoLator.Game.Toolkits.Skia;
using MahoTrans.Abstractions;
using MahoTrans.Handles;
using MahoTrans.Runtime;
using Newtonsoft.Json;
using osu.Framework.Bindables;

namespace MahoLator.Game.Toolkits.Display;

public class TextBoxModel : DisplayableModelBase
{
    [JsonIgnore] private DrawableTextBox? drawable;

    /// <summary>
    /// These three fields are written to display snapshots.
    /// </summary>
    [JsonProperty] public string Text = string.Empty;
    [JsonProperty] public Bindable<int> MaxLength = new(0);
    [JsonProperty] public Bindable<int> CaretPosition = new(0);

    public TextBoxModel(Reference javaModel, SkiaImageToolkit images) : base(javaModel, images) { }

    public override DrawableDisplayable GetOrCreateDrawable(JvmState jvmState)
    {
        if (drawable != null)
            return drawable;

        drawable = new DrawableTextBox(JavaModel);
        drawable.UpdateText(Text);

        drawable.CaretPosition.BindTo(CaretPosition);
        drawable.MaxLength.BindTo(MaxLength);

        return drawable;
    }

    public override int Width => FullscreenSize.Value.X;
    public override int Height => FullscreenSize.Value.Y;

    public override DisplayableType Type => DisplayableType.TextBox;

    public override bool Fullscreen
    {
        set => throw new InvalidOperationException("Textbox can't be fullscreen.");
    }

    public override void TryRefresh()
    {
        var tb = JvmContext.Jvm.Resolve<javax.microedition.lcdui.TextBox>(JavaModel);
        Text = tb.Content;
        MaxLength.Value = tb.MaxSize;

        // There is no drawable before the first GetOrCreateDrawable call; the stored Text seeds it
        // when it is created.
        drawable?.UpdateText(Text);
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
