/*
 * Canvas model that only reports the GameCanvas type, so DisplayManager still routes canvas events
 * to it but queues no Repaint when it becomes current.
 */
using System;
using MahoLator.Game.Graphics.Lcdui;
using MahoLator.Game.Toolkits.Skia;
using MahoTrans.Abstractions;
using MahoTrans.Handles;
using MahoTrans.Runtime;
using osu.Framework.Bindables;

namespace MahoLator.Game.Toolkits.Display;

public sealed class GameCanvasModel : CanvasModel
{
    public GameCanvasModel(Reference javaModel, SkiaImageToolkit images) : base(javaModel, images) { }

    public override DisplayableType Type => DisplayableType.GameCanvas;
}
