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

        editDefaults(apps => [entry_name, .. apps.Where(a => a != entry_name)]);
    }

    public void Uninstall()
    {
        if (File.Exists(entryPath))
            File.Delete(entryPath);
        if (File.Exists(mimeAppsPath))
            editDefaults(apps => apps.Where(a => a != entry_name).ToList());
    }

    /// <summary>
    /// Hands each type's list of the default-application group to <paramref name="change"/> and writes back what it
    /// gives, the rest of the file as it was; a list that ends empty loses its line.
    /// </summary>
    private static void editDefaults(Func<List<string>, List<string>> change)
    {
        var lines = File.Exists(mimeAppsPath) ? File.ReadAllLines(mimeAppsPath).ToList() : [];
        int section = lines.FindIndex(l => l.Trim() == "[Default Applications]");
        if (section < 0)
        {
            // Without the group there is nothing to remove.
            if (change([]).Count == 0)
                return;
            lines.Add("[Default Applications]");
            section = lines.Count - 1;
        }

        foreach (string type in mime_types)
        {
            // One key stands once in the group, which ends at the next group header.
            int end = lines.FindIndex(section + 1, l => l.TrimStart().StartsWith('['));
            int line = lines.FindIndex(section + 1, (end < 0 ? lines.Count : end) - section - 1, l => l.Split('=')[0].Trim() == type);
            var apps = change(line < 0 ? [] : lines[line][(lines[line].IndexOf('=') + 1)..].Split(';').ToList());
            string? text = apps.All(string.IsNullOrEmpty) ? null : $"{type}={string.Join(';', apps)}";
            if (line < 0)
            {
                if (text != null)
                    lines.Insert(section + 1, text);
            }
            else if (text == null)
                lines.RemoveAt(line);
            else
                lines[line] = text;
        }

        Directory.CreateDirectory(Path.GetDirectoryName(mimeAppsPath)!);
        File.WriteAllLines(mimeAppsPath, lines);
    }
}
