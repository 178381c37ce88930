/*
 * Plain mutable holder of public fields, with no behaviour of its own.
 */
using MahoTrans.Abstractions;

namespace MahoLator.Game.Toolkits.Skia;

public class GraphicsSnapshot
{
    public int H;
    public uint C;
    public GraphicsClip Clip;
}
