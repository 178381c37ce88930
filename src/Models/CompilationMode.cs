/*
 * Picks between interpreter-only execution and cross-compiling routines, each with a readable
 * label.
 */
using System.ComponentModel;

namespace MahoLator.Game.Models;

public enum CompilationMode
{
    [Description("Disabled (only interpreter)")]
    Disabled,

    [Description("Cross-compile routines")]
    CrossRoutines,
}
