/*
 * Loads a named image from the about-assets location with rounded corners, using a default file
 * name when the name is null.
 */
using MahoLator.Game.Graphics;
using osu.Framework.Allocation;

namespace MahoLator.Game.Ui.About.Components
{
    public partial class Avatar : NetworkSprite
    {
        public Avatar(string? name) : base("https://assets.example/ml/about/" + (name ?? anon))
        {
            CornerRadius = 40;
            CornerExponent = 5;
        }

        private const string anon = "anon.png";
    }
}
