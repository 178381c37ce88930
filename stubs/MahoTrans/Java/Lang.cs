// Stands in for the JVM library: java.lang classes as data holders on the JVM heap.
using MahoTrans.Runtime;
using MahoTrans.Runtime.Exceptions;
using MahoTrans.Runtime.Types;
using Newtonsoft.Json;

namespace java.lang;

public class Object
{
    [JsonProperty] public Reference This { get; internal set; }
    [JsonIgnore] public JavaClass JavaClass { get; internal set; } = null!;
}

public class String : Object
{
    public string Value = string.Empty;

    public override string ToString() => Value;
}

public abstract class Array : Object
{
    [JsonIgnore] public abstract System.Array BaseArray { get; }
}

public class Thread : Object
{
    /// <summary>
    /// Only registers a thread record and runs nothing, unlike Java, where start runs run on a new
    /// thread.
    /// </summary>
    public void start() => JvmContext.Jvm.RegisterThread(this);
}

public class Throwable : Object
{
    public string? MessageClr;
    public IMTStackFrame[] StackTrace = [];
    public ThrowSource Source = ThrowSource.Java;

    public override string ToString()
    {
        var name = JavaClass.Name.Replace('/', '.');
        return MessageClr == null ? name : $"{name}: {MessageClr}";
    }
}

public class Exception : Throwable;

public class RuntimeException : Exception;

public class IllegalArgumentException : RuntimeException;
