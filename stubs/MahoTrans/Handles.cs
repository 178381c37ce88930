// Stands in for the JVM library: handles the toolkits hand out to the JVM.
namespace MahoTrans.Handles;

public readonly record struct DisplayableHandle(int Id)
{
    public static implicit operator int(DisplayableHandle h) => h.Id;
}

public readonly record struct GraphicsHandle(int Id)
{
    public static implicit operator int(GraphicsHandle h) => h.Id;
}

public readonly record struct MediaHandle(int Id)
{
    public static implicit operator int(MediaHandle h) => h.Id;
}

public readonly record struct ImageHandle(int Id)
{
    public static implicit operator int(ImageHandle h) => h.Id;
}
