/*
 * Component holding an optional MLCommand for implicit selection, which may be null.
 */
#nullable enable

using MahoLator.Game.Models;

namespace MahoLator.Game.Graphics.Lcdui;

public interface IHasImplicitSelect
{
    MLCommand? ImplicitSelectCommand { get; set; }
}
