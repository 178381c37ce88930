// Stands in for the JVM library: a heap slot index and the thread-bound current JVM.
using MahoTrans.Runtime.Errors;

namespace MahoTrans.Runtime;

/// <summary>Index of an object in the JVM heap; 0 is null. Unmanaged, so events holding it snapshot as raw bytes.</summary>
public struct Reference : IEquatable<Reference>
{
    public int Index;

    public Reference(int index) => Index = index;

    public static readonly Reference Null = default;

    public bool IsNull => Index == 0;

    public T As<T>() where T : java.lang.Object => JvmContext.Jvm.Resolve<T>(this);

    public static implicit operator Reference(int index) => new(index);

    public static bool operator ==(Reference a, Reference b) => a.Index == b.Index;
    public static bool operator !=(Reference a, Reference b) => a.Index != b.Index;
    public bool Equals(Reference other) => Index == other.Index;
    public override bool Equals(object? obj) => obj is Reference r && r.Index == Index;
    public override int GetHashCode() => Index;
    public override string ToString() => Index.ToString();
}

/// <summary>Makes a JVM current on this thread until disposed; contexts nest.</summary>
public sealed class JvmContext : IDisposable
{
    [ThreadStatic] private static Stack<JvmState>? stack;

    public JvmContext(JvmState jvm) => (stack ??= new()).Push(jvm);

    public static JvmState Jvm => stack is { Count: > 0 } s ? s.Peek() : throw new JavaRuntimeError("No JVM context on this thread.");

    public void Dispose() => stack!.Pop();
}
