// Stands in for the JVM library: its configuration enums, errors and exception frames.
using System.Reflection;

namespace MahoTrans.Runtime.Config
{
    public enum ExecutionManner
    {
        Interpreted,
        Unlocked,
        Strict,
    }

    public enum AllocatorBehaviourOnOverflow
    {
        Crash,
        ThrowOutOfMem,
        Expand,
    }

    public enum GraphicsFlow
    {
        PaintAndFlush,
        FlushOnRequest,
    }

    public enum MissingThingsHandling
    {
        Crash,
        ThrowJavaError,
        Ignore,
    }
}

namespace MahoTrans.Runtime.Errors
{
    /// <summary>A fatal emulator error raised from toolkit code.</summary>
    public class JavaRuntimeError(string message) : Exception(message);

    /// <summary>A class or member could not be linked.</summary>
    public class JavaLinkageException(string message) : Exception(message);
}

namespace MahoTrans.Runtime.Exceptions
{
    public interface IMTStackFrame;

    public enum ThrowSource
    {
        Java,
        MRE,
        External,
    }

    /// <summary>A frame of Java code.</summary>
    public class JavaStackFrame : IMTStackFrame;

    /// <summary>A frame of the runtime's own (CLR) code.</summary>
    public class NativeStackFrame : IMTStackFrame
    {
        public string Text = string.Empty;

        public NativeStackFrame()
        {
        }

        public NativeStackFrame(MethodBase? m) => Text = m == null ? "?" : $"{m.DeclaringType?.FullName}.{m.Name}";

        public override string ToString() => Text;
    }

    /// <summary>A Java exception in flight through CLR code.</summary>
    public class JavaThrowable(java.lang.Throwable throwable) : Exception(throwable.ToString())
    {
        public java.lang.Throwable Throwable { get; } = throwable;
    }

    /// <summary>A Java thread died of an exception nothing caught.</summary>
    public class JavaUnhandledException(java.lang.Throwable throwable) : Exception($"Unhandled {throwable}")
    {
        public java.lang.Throwable Throwable { get; } = throwable;
    }
}
