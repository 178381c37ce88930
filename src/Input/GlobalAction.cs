/*
 * Global UI actions numbered from 1, each with a Description attribute giving readable text.
 */
using System.ComponentModel;
using osu.Framework.Input.Bindings;

namespace MahoLator.Game.Input;

public enum GlobalAction
{
    /// <summary>
    /// Starting at 1 leaves zero unused, so a default-valued field matches no action.
    /// </summary>
    [Description("Select focused / confirm action")]
    Confirm = 1,

    [Description("Return back / close / cancel action")]
    Return,

    [Description("Open options menu for focused item")]
    OptionsFocused,

    [Description("Open options menu for hovered item")]
    OptionsPositional,

    [Description("Move selection to previous item")]
    MovePrev,

    [Description("Move selection to next item")]
    MoveNext,

    [Description("Go to screen menu")]
    Menu,

    [Description("Delete focused item")]
    DeleteFocused,

    [Description("Import files")]
    Import
}
