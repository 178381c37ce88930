// Stands in for the JVM library: class, method and field metadata.
using System.Reflection;

namespace MahoTrans.Runtime.Types;

public class JavaClass
{
    public string Name = string.Empty;
    public JavaClass? Super;
    public Field[] Fields = [];
    public Dictionary<NameDescriptor, Method> Methods = new();
    /// <summary>The C# type, for the library's own classes.</summary>
    public Type? ClrType;
    /// <summary>Bytes an instance takes in the heap statistics.</summary>
    public int Size = 16;

    public IEnumerable<Field> GetAllFieldsRecursive() => Super == null ? Fields : Super.GetAllFieldsRecursive().Concat(Fields);

    public override string ToString() => Name;

    public static string NameOf(Type t) => t.FullName!.Replace('.', '/').Replace('+', '$');

    private const BindingFlags declared = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

    internal static JavaClass FromClr(Type t)
    {
        var c = new JavaClass { Name = NameOf(t), ClrType = t };
        c.Fields = t.GetFields(declared)
            .Select(f => (f, d: DescriptorOf(f.FieldType))).Where(x => x.d != null)
            .Select(x => new Field { ClassName = c.Name, Descriptor = new NameDescriptor(x.f.Name, x.d!), NativeField = x.f }).ToArray();
        c.Size = 16 + c.Fields.Count(f => !f.NativeField!.IsStatic) * 8;
        foreach (var m in t.GetMethods(declared).Where(m => !m.IsSpecialName))
        {
            var args = m.GetParameters().Select(p => DescriptorOf(p.ParameterType)).ToArray();
            var ret = m.ReturnType == typeof(void) ? "V" : DescriptorOf(m.ReturnType);
            if (ret == null || args.Any(a => a == null))
                continue;
            var d = new NameDescriptor(m.Name, $"({string.Concat(args)}){ret}");
            c.Methods.TryAdd(d, new Method { Class = c, Descriptor = d, IsNative = true });
        }

        return c;
    }

    /// <summary>The JVM descriptor of a C# field type, or null when Java code cannot see it.</summary>
    public static string? DescriptorOf(Type t) => t switch
    {
        _ when t == typeof(bool) => "Z", _ when t == typeof(sbyte) => "B", _ when t == typeof(char) => "C",
        _ when t == typeof(short) => "S", _ when t == typeof(int) => "I", _ when t == typeof(long) => "J",
        _ when t == typeof(float) => "F", _ when t == typeof(double) => "D",
        _ when t == typeof(Reference) => "Ljava/lang/Object;",
        _ => null,
    };
}

public class Method
{
    public JavaClass Class = null!;
    public NameDescriptor Descriptor;
    public bool IsNative;
    public JavaMethodBody? JavaBody;

    public override string ToString() => $"{Class.Name}.{Descriptor}";
}

public readonly record struct NameDescriptor(string Name, string Descriptor)
{
    public override string ToString() => Name + Descriptor;
}

public class Field
{
    public string ClassName = string.Empty;
    public NameDescriptor Descriptor;
    public FieldInfo? NativeField;

    public override string ToString() => $"{ClassName}.{Descriptor.Name}";
}
