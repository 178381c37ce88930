/*
 * Enumerates where the display size can come from: defaults, the file name in three ways, or a
 * Nokia or SEMC manifest.
 */
using System.ComponentModel;
using System.IO;
using osuTK;
using osuTK.Graphics;

namespace MahoLator.Game.Utils;

public enum DisplaySizeSource
{
    [Description("Default emulator settings")]
    Default,

    [Description("File name (explicit \"WxH\")")]
    FileNameExplicit,

    [Description("File name (implicit \"_side\")")]
    FileNameImplicit,

    [Description("File name (by model)")]
    FileNameModel,

    [Description("Manifest (Nokia)")]
    ManifestNokia,

    [Description("Manifest (SEMC)")]
    ManifestSEMC,
}
