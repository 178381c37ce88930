/*
 * Screen model for a Java List. TryRefresh copies the selected index, the per-item selection flags
 * and each item's text from the Java list, and the drawable built on first request redraws from
 * them whenever Items changes. The selection fields are written before Items because assigning
 * Items fires the drawable's refresh, which reads them.
 */
using System;
using System.Linq;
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
public class ListModel : DisplayableModelBase
{
    [JsonIgnore] private DrawableList? drawable;

    [JsonProperty] public int SelectedItem;
    [JsonProperty] public bool[]? SelectionMap;
    [JsonProperty] public Bindable<DrawableList.ListItem[]?> Items = new(null);

    public ListModel(Reference javaModel, SkiaImageToolkit images) : base(javaModel, images) { }

    public override DrawableDisplayable GetOrCreateDrawable(JvmState jvmState)
    {
        if (drawable != null)
            return drawable;

        // The list type is read from the Java object only once, when the drawable is built.
        drawable = new DrawableList(JavaModel, jvmState.Resolve<javax.microedition.lcdui.List>(JavaModel).Type);
        // The second argument runs the handler at once, so a drawable created after the last
        // refresh is filled with the current items immediately.
        Items.BindValueChanged(e => drawable!.RefreshItems(e.NewValue, SelectedItem, SelectionMap), true);

        return drawable;
    }

    public override int Width => FullscreenSize.Value.X;
    public override int Height => FullscreenSize.Value.Y;

    public override DisplayableType Type => DisplayableType.List;

    public override bool Fullscreen
    {
        set => throw new InvalidOperationException("Alert can't be fullscreen.");
    }

    public override void TryRefresh()
    {
        var jvm = JvmContext.Jvm;
        var list = jvm.Resolve<javax.microedition.lcdui.List>(JavaModel);
        SelectedItem = list.SelectedIndex;
        SelectionMap = list.SelectedIndexes.ToArray();
        // An item whose text is null is shown as an empty string.
        Items.Value = list.Items.Select(x => new DrawableList.ListItem(jvm.ResolveStringOrNull(x.Text) ?? string.Empty)).ToArray();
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
