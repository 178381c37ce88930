/*
 * Describes a drawable that supplies two sets of context menu items.
 */
using MahoLator.Game.Models;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Transforms;

namespace MahoLator.Game.Graphics
{
    public interface IHasMLMenu : IDrawable, ITransformable
    {
        MLMenuItem[] PositionalContextMenuItems { get; }
        MLMenuItem[] NonPositionalContextMenuItems { get; }
        /// <summary>
        /// The default target is the implementing object itself, cast to Drawable.
        /// </summary>
        Drawable ContextMenuTarget => (Drawable)this;
    }
}
