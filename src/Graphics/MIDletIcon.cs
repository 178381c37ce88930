/*
 * Shows a MIDlet's icon, loading its texture from the local image store when the MIDlet names one
 * and falling back to a Java logo otherwise.
 */
using MahoLator.Game.IO;
using MahoLator.Game.Models;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osuTK;

namespace MahoLator.Game.Graphics;

public partial class MIDletIcon(MIDletInfo midlet) : CompositeDrawable
{
    [BackgroundDependencyLoader]
    private void load(LocalImagesStore iconsStore)
    {
        if (midlet.IconName == null)
        {
            AddInternal(new SpriteIcon
            {
                RelativeSizeAxes = Axes.Both,
                FillAspectRatio = 1f,
                Icon = FontAwesome.Brands.Java,
            });
            return;
        }

        // The texture is fitted inside the full area and centred, so a non-square icon keeps its
        // aspect ratio.
        AddInternal(new Sprite
        {
            Texture = iconsStore.GetMIDletIcon(midlet),
            RelativeSizeAxes = Axes.Both,
            FillMode = FillMode.Fit,
            Size = new Vector2(1f),
            Anchor = Anchor.Centre,
            Origin = Anchor.Centre,
        });
    }
}
