/*
 * Plain mutable holder of four public integer fields, without any behaviour.
 */
namespace MahoLator.Game.Toolkits.Skia;

public class ImageSnapshot
{
    public int W;
    public int H;
    public int M;
    public int P;
}
