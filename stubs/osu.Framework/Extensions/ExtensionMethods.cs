// Stand-in for the engine's general extension methods and its Color4, enum, list and object extensions.
using System.ComponentModel;
using osu.Framework.Localisation;

namespace osu.Framework.Extensions
{
    public static class ExtensionMethods
    {
        /// <summary>The [Description] text of an enum member (or any member type), else its ToString().</summary>
        public static string GetDescription(this object value)
        {
            if (value is Enum)
            {
                var field = value.GetType().GetField(value.ToString()!);
                if (field?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() is DescriptionAttribute d)
                    return d.Description;
            }
            else if (value.GetType().GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() is DescriptionAttribute t)
                return t.Description;

            return value.ToString() ?? string.Empty;
        }

        /// <summary>
        /// This stub takes the text only from DescriptionAttribute, while the engine's version
        /// first looks for a LocalisableDescriptionAttribute.
        /// </summary>
        public static LocalisableString GetLocalisableDescription(this Enum value) => value.GetDescription();

        public static byte[] ReadAllBytesToArray(this Stream stream)
        {
            if (stream.CanSeek) stream.Seek(0, SeekOrigin.Begin);
            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            return ms.ToArray();
        }
    }
}

namespace osu.Framework.Extensions.Color4Extensions
{
    using osuTK.Graphics;

    public static class Color4Extensions
    {
        public static Color4 Opacity(this Color4 colour, float alpha) => new(colour.R, colour.G, colour.B, alpha);
    }
}

namespace osu.Framework.Extensions.EnumExtensions
{
    public static class EnumExtensions
    {
        public static bool HasFlagFast<T>(this T value, T flag) where T : struct, Enum
        {
            long f = Convert.ToInt64(flag);
            return (Convert.ToInt64(value) & f) == f;
        }

        /// <summary>The values sorted by their numeric value.</summary>
        public static IEnumerable<T> GetValuesInOrder<T>(this IEnumerable<T> values) where T : struct, Enum =>
            values.OrderBy(v => Convert.ToInt64(v));
    }
}

namespace osu.Framework.Extensions.ListExtensions
{
    using osu.Framework.Lists;

    public static class ListExtensions
    {
        public static SlimReadOnlyDictionaryWrapper<TKey, TValue> AsSlimReadOnly<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
            where TKey : notnull => new(dictionary);
    }
}

namespace osu.Framework.Extensions.ObjectExtensions
{
    /// <summary>
    /// Left empty, so none of the engine's ObjectExtensions helpers, such as AsNonNull, are
    /// available here.
    /// </summary>
    public static class ObjectExtensions
    {
    }
}
