/*
 * Lays out a large contributor card: a 200-unit avatar on the left and, beside it, a 600-wide
 * titled section. The section holds one InfoRow for each optional detail supplied. A null argument
 * leaves out its row, and rows always follow the fixed order of the checks below.
 */
using MahoLator.Game.Graphics.Belle.Forms;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.About.Components
{
	public partial class MajorContributorPanel : CompositeDrawable
	{
		private const int avatar_size = 200;

		public MajorContributorPanel(string name,
								    string? realName = null,
								    string[]? altNames = null,
								    string? avatar = null,
								    string? knownFor = null,
								    string? projectRole = null,
								    (string, string)[]? contacts = null,
								    (string, string)[]? links = null)
		{
			AutoSizeAxes = Axes.Both;
			Margin = new MarginPadding { Left = 100 };

			// X 220 is the avatar width of 200 plus a 20 gap; turning off relative sizing lets the
			// fixed Width of 600 apply, so the card auto-sizes to 820 wide.
			BelleSection section = new()
			{
				Text = name,
				X = 220,
				RelativeSizeAxes = Axes.None,
				Width = 600
			};

			if (realName is not null)
				section.Add(new InfoRow(FontAwesome.Solid.User, "Real name").AddText(realName));
			if (altNames is not null)
			{
				// All alternate names share one row as separate text pieces; an empty array still
				// adds the row, holding only its icon.
				var row = new InfoRow(FontAwesome.Solid.IdCard, "Usernames / secondary nicknames");
				foreach (var item in altNames)
					row.AddText(item);
				section.Add(row);
			}
			if (knownFor is not null)
				section.Add(new InfoRow(FontAwesome.Solid.Award, "Known for").AddText(knownFor));
			if (projectRole is not null)
				section.Add(new InfoRow(FontAwesome.Solid.Flag, "Project role").AddText(projectRole));
			if (contacts is not null)
				section.Add(new InfoRow(FontAwesome.Solid.Envelope, "Contacts").AddLinks(contacts));
			if (links is not null)
				section.Add(new InfoRow(FontAwesome.Solid.Link, "Links").AddLinks(links));

			AddInternal(new Avatar(avatar)
			{
				Size = new osuTK.Vector2(avatar_size)
			});
			AddInternal(section);
		}
	}
}
