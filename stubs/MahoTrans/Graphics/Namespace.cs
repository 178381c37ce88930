// Stands in for the JVM library: its graphics namespace, which the program imports but takes nothing from.
namespace MahoTrans.Graphics;

internal static class GraphicsNamespace;
