/*
 * A compact 200-wide contributor card: a centred 100-unit avatar on top and, from Y 110, a titled
 * section with the project role and, if given, one contact link.
 */
using MahoLator.Game.Graphics.Belle.Forms;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.About.Components
{
	public partial class MinorContributorPanel : CompositeDrawable
	{
		public MinorContributorPanel(string name, string projectRole, string? avatar = null, (string, string)? contact = null)
		{
			AutoSizeAxes = Axes.Y;
			Width = 200;

			AddInternal(new Avatar(avatar)
			{
				Size = new osuTK.Vector2(100),
				Anchor = Anchor.TopCentre,
				Origin = Anchor.TopCentre,
			});

			BelleSection section = new()
			{
				Text = name,
				Y = 110,
			};

			AddInternal(section);
			section.Add(new InfoRow(FontAwesome.Solid.Flag, "Project role").AddText(projectRole));
			// The tuple's first item is the link text and the second is its URL.
			if (contact is not null)
				section.Add(new InfoRow(FontAwesome.Solid.Envelope, "Contacts").AddLink(contact.Value.Item1, contact.Value.Item2));
		}
	}
}
