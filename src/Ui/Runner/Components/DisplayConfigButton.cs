/*
 * Adds a runner bar button bound to the open-display-config action whose popover holds a fresh
 * `DisplayConfig` form.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle;

namespace MahoLator.Game.Ui.Runner.Components
{
    public partial class DisplayConfigButton : RunnerBarButton, IHasBellePopover
    {
        public DisplayConfigButton() : base(Input.RunnerAction.OpenDisplayConfig)
        {
            Icon = osu.Framework.Graphics.Sprites.FontAwesome.Solid.Expand;
        }

        /// <summary>
        /// Each call returns a new popover containing a new form.
        /// </summary>
        public BellePopover GetPopover() => new()
        {
            Child = new DisplayConfig()
        };
    }
}
