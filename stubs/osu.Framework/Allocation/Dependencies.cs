// Stand-in for osu!framework's dependency injection: [Cached], [Resolved], [BackgroundDependencyLoader].
using System.Reflection;

namespace osu.Framework.Allocation;

[AttributeUsage(AttributeTargets.Method)]
public class BackgroundDependencyLoaderAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
public class CachedAttribute(Type? type = null) : Attribute
{
    public Type? Type { get; set; } = type;
}

[AttributeUsage(AttributeTargets.Property)]
public class ResolvedAttribute(bool canBeNull = false) : Attribute
{
    public bool CanBeNull { get; set; } = canBeNull;
}

[AttributeUsage(AttributeTargets.Class)]
public class LongRunningLoadAttribute : Attribute
{
}

public interface IDependencyInjectionCandidate
{
}

public interface IReadOnlyDependencyContainer
{
    object? Get(Type type);
    void Inject<T>(T instance) where T : class;
}

public class DependencyNotRegisteredException : Exception
{
    public DependencyNotRegisteredException(Type owner, Type type)
        : base($"{owner.Name} needs a {type} but none was cached.")
    {
    }
}

public class DependencyContainer : IReadOnlyDependencyContainer
{
    private readonly IReadOnlyDependencyContainer? parent;
    private readonly Dictionary<Type, object> cache = new Dictionary<Type, object>();

    public DependencyContainer(IReadOnlyDependencyContainer? parent = null) => this.parent = parent;

    public void Cache(object instance) => CacheAs(instance.GetType(), instance);

    public void CacheAs<T>(T instance) => CacheAs(typeof(T), instance);

    public void CacheAs(Type type, object? instance)
    {
        if (instance == null) return;
        // Caching a type a second time replaces the first instance in this stub. osu!framework's
        // DependencyContainer throws instead.
        lock (cache) cache[type] = instance;
    }

    public object? Get(Type type)
    {
        lock (cache)
            if (cache.TryGetValue(type, out var v)) return v;
        return parent?.Get(type);
    }

    public T Get<T>() where T : class => (T)Get(typeof(T))!;

    public void Inject<T>(T instance) where T : class => DependencyActivator.Activate(instance, this);
}

public static class DependencyActivator
{
    private static readonly NullabilityInfoContext nullability = new NullabilityInfoContext();
    private const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    private static IEnumerable<Type> hierarchy(Type t)
    {
        var list = new List<Type>();
        for (var c = t; c != null && c != typeof(object); c = c.BaseType) list.Add(c);
        list.Reverse();
        return list;
    }

    /// <summary>Caches the [Cached] class, interface, field and property members of <paramref name="obj"/> into <paramref name="into"/>.</summary>
    public static void CacheMembers(object obj, DependencyContainer into)
    {
        var type = obj.GetType();
        foreach (var t in hierarchy(type).Concat(type.GetInterfaces()))
        {
            foreach (var a in t.GetCustomAttributes<CachedAttribute>(false))
                into.CacheAs(a.Type ?? t, obj);

            foreach (var f in t.GetFields(flags))
            foreach (var a in f.GetCustomAttributes<CachedAttribute>(false))
                into.CacheAs(a.Type ?? f.FieldType, f.GetValue(obj));

            foreach (var p in t.GetProperties(flags))
            foreach (var a in p.GetCustomAttributes<CachedAttribute>(false))
                into.CacheAs(a.Type ?? p.PropertyType, p.GetValue(obj));
        }
    }

    /// <summary>Fills [Resolved] properties, then runs [BackgroundDependencyLoader] methods, base types first.</summary>
    public static void Activate(object obj, IReadOnlyDependencyContainer deps)
    {
        var owner = obj.GetType();
        var types = hierarchy(owner).ToList();

        foreach (var t in types)
        {
            foreach (var p in t.GetProperties(flags))
            {
                var a = p.GetCustomAttribute<ResolvedAttribute>();
                if (a == null) continue;
                bool nullable = a.CanBeNull || isNullable(p.PropertyType, () => nullability.Create(p).WriteState);
                p.SetValue(obj, resolve(owner, deps, p.PropertyType, nullable));
            }
        }

        foreach (var t in types)
        {
            foreach (var m in t.GetMethods(flags))
            {
                if (m.GetCustomAttribute<BackgroundDependencyLoaderAttribute>() == null) continue;
                var args = m.GetParameters()
                            .Select(p => resolve(owner, deps, p.ParameterType, isNullable(p.ParameterType, () => nullability.Create(p).WriteState)))
                            .ToArray();
                try
                {
                    m.Invoke(obj, args);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    private static bool isNullable(Type type, Func<NullabilityState> state)
    {
        if (Nullable.GetUnderlyingType(type) != null) return true;
        if (type.IsValueType) return false;
        lock (nullability) return state() == NullabilityState.Nullable;
    }

    private static object? resolve(Type owner, IReadOnlyDependencyContainer deps, Type type, bool nullable)
    {
        var v = deps.Get(Nullable.GetUnderlyingType(type) ?? type);
        if (v == null && !nullable) throw new DependencyNotRegisteredException(owner, type);
        return v;
    }
}
