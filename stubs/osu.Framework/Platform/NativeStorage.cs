// Stand-in for the engine's NativeStorage: a Storage on a real folder. "Opening" prints the path instead.
namespace osu.Framework.Platform;

public class NativeStorage : Storage
{
    public NativeStorage(string path)
        : base(path)
    {
        Directory.CreateDirectory(BasePath);
    }

    public override string GetFullPath(string path, bool createIfNotExisting = false)
    {
        string full = Path.GetFullPath(Path.Combine(BasePath, path.TrimStart('/', '\\')));
        if (!full.StartsWith(BasePath, StringComparison.Ordinal))
            throw new ArgumentException($"\"{path}\" is outside the storage.", nameof(path));
        if (createIfNotExisting) Directory.CreateDirectory(Path.GetDirectoryName(full)!);
        return full;
    }

    public override bool Exists(string path) => File.Exists(GetFullPath(path));
    public override bool ExistsDirectory(string path) => Directory.Exists(GetFullPath(path));

    public override void DeleteDirectory(string path)
    {
        string full = GetFullPath(path);
        if (Directory.Exists(full)) Directory.Delete(full, true);
    }

    public override void Delete(string path)
    {
        string full = GetFullPath(path);
        if (File.Exists(full)) File.Delete(full);
    }

    public override IEnumerable<string> GetDirectories(string path) =>
        relative(Directory.Exists(GetFullPath(path)) ? Directory.GetDirectories(GetFullPath(path)) : []);

    public override IEnumerable<string> GetFiles(string path, string pattern = "*") =>
        relative(Directory.Exists(GetFullPath(path)) ? Directory.GetFiles(GetFullPath(path), pattern) : []);

    public override Stream GetStream(string path, FileAccess access = FileAccess.Read, FileMode mode = FileMode.OpenOrCreate)
    {
        string full = GetFullPath(path, access != FileAccess.Read);
        if (access == FileAccess.Read && !File.Exists(full)) return null!;
        return new FileStream(full, mode, access, access == FileAccess.Read ? FileShare.ReadWrite : FileShare.Read);
    }

    public override Storage GetStorageForDirectory(string path)
    {
        if (string.IsNullOrEmpty(path)) throw new ArgumentException("Must be non-empty.", nameof(path));
        return new NativeStorage(GetFullPath(path));
    }

    public override bool PresentFileExternally(string filename)
    {
        // Only prints the path to the console and returns true, while the framework's
        // NativeStorage opens the folder in the system's file manager.
        Console.WriteLine($"open: {GetFullPath(filename)}");
        return true;
    }

    private IEnumerable<string> relative(string[] paths) => paths.Select(p => Path.GetRelativePath(BasePath, p));
}
