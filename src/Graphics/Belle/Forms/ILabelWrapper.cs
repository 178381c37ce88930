/*
 * Container whose label text can be set but not read through this interface.
 */
#nullable enable

using osu.Framework.Graphics.Containers;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Belle.Forms;

public interface ILabelWrapper : IContainer
{
    LocalisableString Label { set; }
}
