namespace MahoLator.Game;

/// <summary>
/// One kind of file a screen accepts. Extensions carry their leading dot.
/// </summary>
public class ImportHandler(IEnumerable<string> extensions, string description, Action<string> handler)
{
    public ImportHandler(string extension, string description, Action<string> handler)
        : this([extension], description, handler)
    {
    }

    public IEnumerable<string> Extensions { get; } = extensions;
    public string Description { get; } = description;
    public Action<string> Handler { get; } = handler;
}
