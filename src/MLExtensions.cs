/*
 * Extension helpers: one stores a value while passing it through an inline expression, and the
 * others map toast kinds and log levels to a colour and a FontAwesome icon for the UI.
 */
using MahoLator.Game.Graphics;
using MahoTrans.Abstractions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game;

public static class MLExtensions
{
    /// <summary>
    /// Returns the value after storing it, so a drawable can be kept while built inline.
    /// </summary>
    public static T Also<T>(this T value, out T captured)
    {
        captured = value;
        return value;
    }

    /// <summary>
    /// Each toast kind has its own case; a value outside the enum, such as a cast integer, throws
    /// instead of getting a default look.
    /// </summary>
    public static Colour4 GetColor(this ToastType type) => type switch
    {
        ToastType.Success => Colour4.Lime,
        ToastType.Info => Colour4.Cyan,
        ToastType.Warning => Colour4.Yellow,
        ToastType.Error => Colour4.OrangeRed,
        _ => throw new ArgumentOutOfRangeException(nameof(type)),
    };

    public static IconUsage GetIcon(this ToastType type) => type switch
    {
        ToastType.Success => FontAwesome.Solid.CheckCircle,
        ToastType.Info => FontAwesome.Solid.InfoCircle,
        ToastType.Warning => FontAwesome.Solid.ExclamationTriangle,
        ToastType.Error => FontAwesome.Solid.TimesCircle,
        _ => throw new ArgumentOutOfRangeException(nameof(type)),
    };

    /// <summary>
    /// Any level other than Fail and Warn falls back to the info look, so unlike the toast mappings
    /// these two never throw.
    /// </summary>
    public static Colour4 GetColor(this MTLogLevel level) => level switch
    {
        MTLogLevel.Fail => Colour4.OrangeRed,
        MTLogLevel.Warn => Colour4.Yellow,
        _ => Colour4.Cyan,
    };

    public static IconUsage GetIcon(this MTLogLevel level) => level switch
    {
        MTLogLevel.Fail => FontAwesome.Solid.TimesCircle,
        MTLogLevel.Warn => FontAwesome.Solid.ExclamationTriangle,
        _ => FontAwesome.Solid.InfoCircle,
    };
}
