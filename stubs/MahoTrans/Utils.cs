// Stands in for the JVM library: descriptor and extension helpers the program calls.
using System.IO.Compression;
using System.Reflection;
using System.Text;
using MahoTrans.Runtime;

namespace MahoTrans.Utils;

public static class DescriptorUtils
{
    public static PrimitiveType ParseDescriptor(char c) => c switch
    {
        'Z' => PrimitiveType.Boolean,
        'B' => PrimitiveType.Byte,
        'C' => PrimitiveType.Char,
        'S' => PrimitiveType.Short,
        'I' => PrimitiveType.Int,
        'J' => PrimitiveType.Long,
        'F' => PrimitiveType.Float,
        'D' => PrimitiveType.Double,
        'L' or '[' => PrimitiveType.Object,
        _ => throw new ArgumentException($"Bad descriptor char '{c}'."),
    };

    public static string PrettyPrintNativeArgs(MethodBase m) => $"({string.Join(", ", m.GetParameters().Select(p => p.ParameterType.Name))})";
}

public static class Extensions
{
    /// <summary>Base64 safe for file names ('/' becomes '_').</summary>
    public static string AsBase64(this string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).Replace('/', '_');

    public static string DecodeBase64(this string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s.Replace('_', '/')));

    public static byte[] ToUnsigned(this sbyte[] data) => (byte[])(Array)data.Clone();

    /// <summary>Adds the value under the lowest free key not below <paramref name="firstKey"/>.</summary>
    public static int Push<T>(this Dictionary<int, T> dict, T value, int firstKey)
    {
        var key = firstKey;
        while (dict.ContainsKey(key))
            key++;
        dict.Add(key, value);
        return key;
    }

    public static void AddTextEntry(this ZipArchive zip, string name, string text) => zip.AddEntry(name, Encoding.UTF8.GetBytes(text));

    public static void AddEntry(this ZipArchive zip, string name, ReadOnlySpan<byte> data)
    {
        using var s = zip.CreateEntry(name).Open();
        s.Write(data);
    }

    public static byte[] ReadEntry(this ZipArchive zip, string name)
    {
        using var s = (zip.GetEntry(name) ?? throw new FileNotFoundException(name)).Open();
        var m = new MemoryStream();
        s.CopyTo(m);
        return m.ToArray();
    }

    public static string ReadTextEntry(this ZipArchive zip, string name) => Encoding.UTF8.GetString(zip.ReadEntry(name));

    /// <summary>Unix permission bits given in octal, e.g. "666".</summary>
    public static void SetUnixRights(this ZipArchiveEntry entry, string octal) => entry.ExternalAttributes = (entry.ExternalAttributes & 0xFFFF) | (Convert.ToInt32(octal, 8) << 16);
}
