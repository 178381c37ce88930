/*
 * Enumerates where a flush can be sent: the canvas, custom or plain form items, alerts, or item
 * icons.
 */
using System.IO.Compression;
using MahoLator.Game.Toolkits;
using MahoLator.Game.Utils;
using MahoTrans.Runtime.Types;
using Newtonsoft.Json;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Textures;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace MahoLator.Game.Ui.Runner;

public enum FlushTarget
{
    Canvas,
    FormCustomItem,
    Alert,
    FormItem,
    ItemIcons,
}
