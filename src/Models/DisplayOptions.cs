/*
 * Defines whether the display keeps a constant size or follows the window, and its rotation in
 * quarter turns labelled by degree.
 */
using System.ComponentModel;
using osu.Framework.Bindables;

namespace MahoLator.Game.Models;

public enum DisplayBehaviour
{
    [Description("Constant size")]
    ConstantSize,

    [Description("Sync size with size of emulator window")]
    AsNativeWindow
}

public enum DisplayRotation
{
    [Description("0°")]
    AsIs,

    [Description("90°")]
    Rotate90,

    [Description("180°")]
    Rotate180,

    [Description("270°")]
    Rotate270
}
