/*
 * Builds the about screen's staff list as a full-width vertical flow: three detailed contributor
 * panels with roles, avatars and optional contact and link pairs, followed by a centred block of
 * smaller panels. Everything is constructed once in the constructor, and the section's height
 * follows its content.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace MahoLator.Game.Ui.About.Components;

public partial class StaffSection : FillFlowContainer
{
    public StaffSection()
    {
        // Width follows the parent while height grows with the panels, with 20 units between
        // consecutive panels.
        RelativeSizeAxes = Axes.X;
        AutoSizeAxes = Axes.Y;
        Direction = FillDirection.Vertical;
        Spacing = new(20);
        // The final entry is a container pushed down by a top margin of 50; its inner flow sizes
        // itself to the smaller panels and is centred by matching anchor and origin, with 10 units
        // between them.
        Drawable[] panels =
        [
            // Контрибьюторы
            new MajorContributorPanel("Nordwind", "Ilan Vesper", altNames: null, avatar: "sh.png",
                "KEmulator nnmod, JTube, MPGram Web developer",
                "J2ME API expert, design references manager",
                contacts: [("Telegram", "https://t.me/nordwind_dev")],
                links: [("GitHub", "https://github.com/nordwind-dev")]
            ),
            
            new MajorContributorPanel("Quillix", null, altNames: null, avatar: "avatar_q.png",
                "TASVideos administrator", "TAS expert, community manager"
            ),
            
            new MajorContributorPanel("DoubleGapRun", null, altNames: ["doublegap"], avatar: "ts.jpg",
                "Mobile games speedrunner", "Testing & QA",
                contacts: [("Telegram", "https://t.me/DoubleGapRun")],
                links: [("YouTube", "https://www.youtube.com/@doublegap"), 
                    ("Twitch", "https://twitch.tv/DoubleGapRun"), 
                    ("Speedrun.com", "https://www.speedrun.com/users/DoubleGapRun")]
            ),
            
            new Container
            {
                Margin = new() { Top = 50 },
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Child = new FillFlowContainer
                {
                    AutoSizeAxes = Axes.Both,
                    Direction = FillDirection.Vertical,
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre,
                    Spacing = new(10),
                    Children =
                    [
                        new MinorContributorPanel("Lumenhare", "HID hardware"),
                        new MinorContributorPanel("Orbeck", "ARM hardware", "avatar_o.jpg", 
                            ("GitHub", "https://github.com/orbeck-dev/")),
                        new MinorContributorPanel("Static Drifter", "x86 hardware", null,
                            ("Telegram", "https://t.me/static_drifter")),
                        new MinorContributorPanel("Гримыч", "Support"),
                        new MinorContributorPanel("Олег Верский", "Moral support", "avatar_v.jpg", 
                            ("Telegram", "https://t.me/oleg_versky")),
                        new MinorContributorPanel("Рома Латунин", "Moral support", "avatar_r.jpg"),
                    ]
                }
            },
        ];
        // Panels are added in one assignment and appear top to bottom in array order, so
        // reordering the array reorders the page.
        Children = panels;
    }
}
