// Stand-in for the engine's Storage: files under a root folder, by paths relative to it.
namespace osu.Framework.Platform;

public abstract class Storage
{
    protected string BasePath { get; }

    protected Storage(string path) => BasePath = Path.GetFullPath(path);

    public abstract string GetFullPath(string path, bool createIfNotExisting = false);
    public abstract bool Exists(string path);
    public abstract bool ExistsDirectory(string path);
    public abstract void DeleteDirectory(string path);
    public abstract void Delete(string path);
    public abstract IEnumerable<string> GetDirectories(string path);
    public abstract IEnumerable<string> GetFiles(string path, string pattern = "*");
    public abstract Stream GetStream(string path, FileAccess access = FileAccess.Read, FileMode mode = FileMode.OpenOrCreate);
    public abstract Storage GetStorageForDirectory(string path);
    public abstract bool PresentFileExternally(string filename);

    public Stream? OpenRead(string path) => Exists(path) ? GetStream(path) : null;

    /// <summary>Opens the root folder in the platform's file manager (here: prints what would be opened).</summary>
    public virtual void PresentExternally() => PresentFileExternally(string.Empty);
}
