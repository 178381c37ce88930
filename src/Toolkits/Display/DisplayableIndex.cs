using MahoTrans.Abstractions;

namespace MahoLator.Game.Toolkits.Display;

/// <summary>
/// Entry of a display snapshot's index: the kind of screen and the heap index of its Java object.
/// </summary>
public class DisplayableIndex
{
    public DisplayableType Type;
    public int Model;
}
