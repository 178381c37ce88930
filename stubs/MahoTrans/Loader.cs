// Stands in for the JVM library: reads a JAR (zip, SHA-1, manifest, classes, resources); parses no bytecode.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using MahoTrans.Abstractions;
using MahoTrans.Runtime.Types;

namespace MahoTrans.Loader;

public class ClassLoader
{
    private readonly ILoadLogger logger;

    public ClassLoader(ILoadLogger logger) => this.logger = logger;

    /// <summary>Reads the whole JAR. With <paramref name="skipClasses"/> only the manifest and resources are kept.</summary>
    public JarPackage ReadJarFile(Stream jar, bool skipClasses)
    {
        var bytes = new MemoryStream();
        using (jar)
            jar.CopyTo(bytes);
        var data = bytes.ToArray();
        var pkg = new JarPackage { PackageSHA1 = Convert.ToHexString(SHA1.HashData(data)).ToLowerInvariant() };
        using var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
        foreach (var entry in zip.Entries)
        {
            if (entry.FullName.EndsWith('/'))
                continue;
            using var s = entry.Open();
            var content = new MemoryStream();
            try
            {
                s.CopyTo(content);
            }
            catch (InvalidDataException e)
            {
                logger.Log(LoadIssueType.BrokenResource, entry.FullName, e.Message);
                continue;
            }

            if (entry.FullName.Equals("META-INF/MANIFEST.MF", StringComparison.OrdinalIgnoreCase))
                pkg.Manifest = ParseManifest(Encoding.UTF8.GetString(content.ToArray()));
            else if (entry.FullName.EndsWith(".class"))
            {
                if (skipClasses)
                    continue;
                var bin = content.ToArray();
                var name = entry.FullName[..^6];
                if (bin.Length < 4 || bin[0] != 0xCA || bin[1] != 0xFE || bin[2] != 0xBA || bin[3] != 0xBE)
                    logger.Log(LoadIssueType.ClassWarning, name, "Not a class file.");
                else
                    pkg.Classes.Add(new JavaClass { Name = name });
            }
            else
                pkg.Resources[entry.FullName] = content.ToArray();
        }

        return pkg;
    }

    /// <summary>Manifest lines are "Key: value"; a line starting with a space continues the previous value.</summary>
    public static Dictionary<string, string> ParseManifest(string text)
    {
        var result = new Dictionary<string, string>();
        string? last = null;
        foreach (var line in text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
        {
            if (line.StartsWith(' ') && last != null)
            {
                result[last] += line[1..];
                continue;
            }

            var colon = line.IndexOf(':');
            if (colon <= 0)
                continue;
            last = line[..colon].Trim();
            result[last] = line[(colon + 1)..].Trim();
        }

        return result;
    }
}

public class JarPackage
{
    public string PackageSHA1 { get; init; } = string.Empty;
    public Dictionary<string, string> Manifest { get; set; } = new();
    public List<JavaClass> Classes { get; } = new();
    public Dictionary<string, byte[]> Resources { get; } = new();
}
