namespace MahoLator.Game;

public static class AlsoExtensions
{
    /// <summary>
    /// Hands the value on unchanged after storing it, so an object built inline can also be kept
    /// in a field.
    /// </summary>
    public static T Also<T>(this T value, out T captured)
    {
        captured = value;
        return value;
    }
}
