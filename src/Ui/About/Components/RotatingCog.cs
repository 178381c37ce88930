/*
 * A 200-unit cog icon that spins about its centre every frame, at a rate set by Multiplier.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.About.Components
{
	public partial class RotatingCog : SpriteIcon
	{
		public double Multiplier { get; set; }

		[BackgroundDependencyLoader]
		private void load()
		{
			Origin = osu.Framework.Graphics.Anchor.Centre;
			Size = new osuTK.Vector2(200);
			Icon = FontAwesome.Solid.Cog;
		}

		protected override void Update()
		{
			base.Update();
			// Adds Multiplier degrees per elapsed millisecond: at 0.1, a 16 ms frame adds 1.6
			// degrees, and the default of 0 leaves the cog still.
			Rotation += (float)(Clock.ElapsedFrameTime * Multiplier);
		}
	}
}
