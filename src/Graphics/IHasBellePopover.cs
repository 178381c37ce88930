/*
 * Drawable that may supply a BellePopover; the popover may be null.
 */
#nullable enable

using MahoLator.Game.Graphics.Belle;
using osu.Framework.Graphics;

namespace MahoLator.Game.Graphics;

public interface IHasBellePopover : IDrawable
{
    BellePopover? GetPopover();
}
