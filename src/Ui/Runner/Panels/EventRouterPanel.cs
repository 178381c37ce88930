/*
 * A runner panel whose only content is a compact section titled "Events router" with the centred
 * text "Not implemented". Like the clock panel, it reports a horizontal weight of 1.
 */
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Ui.Runner.Components;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.Runner.Panels
{
    public partial class EventRouterPanel : RunnerPanel
    {
        public EventRouterPanel()
        {
            AddInternal(new BelleCompactSection
            {
                Text = "Events router",
                Child = new SpriteText
                {
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre,
                    Text = "Not implemented",
                }
            });
        }

        public override float HorizontalWeight => 1f;
    }
}
