/*
 * Toast severities in ascending declaration order, starting at zero.
 */
namespace MahoLator.Game.Graphics;

public enum ToastType
{
    Success,
    Info,
    Warning,
    Error
}
