// Stands in for the JVM library: threads, frames, method bodies and value types, as the debugger reads them.
using System.Globalization;
using MahoTrans.Runtime.Types;

namespace MahoTrans.Runtime;

public class JavaThread
{
    public JavaThread(int threadId, Reference model)
    {
        ThreadId = threadId;
        Model = model;
    }

    public int ThreadId { get; }
    /// <summary>The java.lang.Thread object.</summary>
    public Reference Model { get; }
    /// <summary>The frame being executed; null while the thread runs no Java code, as always here.</summary>
    public Frame? ActiveFrame => null;
    /// <summary>Frames on the thread's stack: none, as no Java code runs.</summary>
    public int CallDepth => 0;
}

public class Frame
{
    public Method Method = null!;
    public int Pointer;
    public long[] LocalVariables = [];
    public PrimitiveType[] LocalTypes = [];
}

public class JavaMethodBody
{
    public Instruction[] Code = [];

    public string PrettyPrintInstruction(int index, JvmState jvm)
    {
        var i = Code[index];
        return i.Data == null ? i.Opcode.ToString() : $"{i.Opcode} {i.Data}";
    }
}

public readonly record struct Instruction(JavaOpcode Opcode, object? Data = null);

public enum PrimitiveType
{
    Boolean,
    Byte,
    Char,
    Short,
    Int,
    Long,
    Float,
    Double,
    Object,
    Reference = Object,
}

public static class PrimitiveTypeExtensions
{
    /// <summary>A raw 64-bit slot value as the debugger shows it.</summary>
    public static string GetValue(this PrimitiveType type, long raw, JvmState jvm) => type switch
    {
        PrimitiveType.Boolean => (raw != 0).ToString(),
        PrimitiveType.Char => $"'{(char)raw}' ({raw})",
        PrimitiveType.Float => BitConverter.Int32BitsToSingle((int)raw).ToString(CultureInfo.InvariantCulture),
        PrimitiveType.Double => BitConverter.Int64BitsToDouble(raw).ToString(CultureInfo.InvariantCulture),
        PrimitiveType.Object when raw == 0 => "null",
        PrimitiveType.Object => jvm.ResolveOrNull<java.lang.Object>((int)raw) switch
        {
            java.lang.String s => $"\"{s.Value}\" ({raw})",
            { } o => $"{o.JavaClass.Name} ({raw})",
            null => $"dead ({raw})",
        },
        _ => raw.ToString(),
    };
}

public enum JavaOpcode : byte
{
    nop, aconst_null, iconst_m1, iconst_0, iconst_1, iconst_2, iconst_3, iconst_4, iconst_5, lconst_0, lconst_1, fconst_0, fconst_1, fconst_2, dconst_0, dconst_1,
    bipush, sipush, ldc, ldc_w, ldc2_w, iload, lload, fload, dload, aload, iload_0, iload_1, iload_2, iload_3, lload_0, lload_1, lload_2, lload_3,
    fload_0, fload_1, fload_2, fload_3, dload_0, dload_1, dload_2, dload_3, aload_0, aload_1, aload_2, aload_3, iaload, laload, faload, daload,
    aaload, baload, caload, saload, istore, lstore, fstore, dstore, astore, istore_0, istore_1, istore_2, istore_3, lstore_0, lstore_1, lstore_2,
    lstore_3, fstore_0, fstore_1, fstore_2, fstore_3, dstore_0, dstore_1, dstore_2, dstore_3, astore_0, astore_1, astore_2, astore_3, iastore,
    lastore, fastore, dastore, aastore, bastore, castore, sastore, pop, pop2, dup, dup_x1, dup_x2, dup2, dup2_x1, dup2_x2, swap, iadd, ladd, fadd,
    dadd, isub, lsub, fsub, dsub, imul, lmul, fmul, dmul, idiv, ldiv, fdiv, ddiv, irem, lrem, frem, drem, ineg, lneg, fneg, dneg, ishl, lshl, ishr,
    lshr, iushr, lushr, iand, land, ior, lor, ixor, lxor, iinc, i2l, i2f, i2d, l2i, l2f, l2d, f2i, f2l, f2d, d2i, d2l, d2f, i2b, i2c, i2s, lcmp,
    fcmpl, fcmpg, dcmpl, dcmpg, ifeq, ifne, iflt, ifge, ifgt, ifle, if_icmpeq, if_icmpne, if_icmplt, if_icmpge, if_icmpgt, if_icmple, if_acmpeq,
    if_acmpne, @goto, jsr, ret, tableswitch, lookupswitch, ireturn, lreturn, freturn, dreturn, areturn, @return, getstatic, putstatic, getfield,
    putfield, invokevirtual, invokespecial, invokestatic, invokeinterface, invokedynamic, @new, newarray, anewarray, arraylength, athrow,
    checkcast, instanceof, monitorenter, monitorexit, wide, multianewarray, ifnull, ifnonnull, goto_w, jsr_w,
}
