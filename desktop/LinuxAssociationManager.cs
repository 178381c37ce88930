using MahoLator.Game;

namespace MahoLator.Desktop;

/// <summary>
/// Associates MIDlet files with the emulator through a desktop entry and the default-application list
/// of the freedesktop specifications.
/// </summary>
public class LinuxAssociationManager : IAssociationManager
{
    private const string entry_name = "maholator.desktop";

    private static readonly string[] mime_types = ["application/java-archive", "application/x-java-archive"];

    private static string xdg(string variable, string fallback)
    {
        string? dir = Environment.GetEnvironmentVariable(variable);
        return string.IsNullOrEmpty(dir) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), fallback) : dir;
    }

    private static string entryPath => Path.Combine(xdg("XDG_DATA_HOME", ".local/share"), "applications", entry_name);

    private static string mimeAppsPath => Path.Combine(xdg("XDG_CONFIG_HOME", ".config"), "mimeapps.list");

    private static string startCommand
    {
        get
        {
            string process = Environment.ProcessPath ?? "dotnet";
            // Run through the dotnet host, the entry assembly is the program.
            return Path.GetFileNameWithoutExtension(process) == "dotnet"
                ? $"\"{process}\" \"{typeof(Program).Assembly.Location}\""
                : $"\"{process}\"";
        }
    }

    public void Install()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(entryPath)!);
        File.WriteAllText(entryPath, string.Join('\n',
            "[Desktop Entry]",
            "Type=Application",
            "Name=MahoLator",
            "Comment=J2ME MIDlet emulator",
            $"Exec={startCommand} %f",
            "Terminal=true",
            $"MimeType={string.Join(';', mime_types)};",
            ""));

        var lines = readOtherDefaults();
        int section = lines.FindIndex(l => l.Trim() == "[Default Applications]");
        if (section < 0)
        {
            lines.Add("[Default Applications]");
            section = lines.Count - 1;
        }

        lines.InsertRange(section + 1, mime_types.Select(m => $"{m}={entry_name}"));
        writeMimeApps(lines);
    }

    public void Uninstall()
    {
        if (File.Exists(entryPath))
            File.Delete(entryPath);
        if (File.Exists(mimeAppsPath))
            writeMimeApps(readOtherDefaults());
    }

    // The default-application list without the lines that name this program.
    private static List<string> readOtherDefaults()
        => File.Exists(mimeAppsPath) ? File.ReadAllLines(mimeAppsPath).Where(l => !mime_types.Any(m => l.Trim() == $"{m}={entry_name}")).ToList() : [];

    private static void writeMimeApps(List<string> lines)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(mimeAppsPath)!);
        File.WriteAllLines(mimeAppsPath, lines);
    }
}
