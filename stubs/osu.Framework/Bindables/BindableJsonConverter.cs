// Stand-in for the engine's bindable serialisation: a bindable is written as its bare value and read back into the existing bindable.
using System.Reflection;
using Newtonsoft.Json;

namespace osu.Framework.Bindables;

internal class BindableJsonConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) => valueOf(objectType) != null;

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        => serializer.Serialize(writer, valueOf(value!.GetType())!.GetValue(value));

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        var prop = valueOf(objectType)!;
        existingValue ??= Activator.CreateInstance(objectType);
        prop.SetValue(existingValue, serializer.Deserialize(reader, prop.PropertyType));
        return existingValue;
    }

    private static PropertyInfo? valueOf(Type? type)
    {
        for (; type != null; type = type.BaseType)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Bindable<>))
                return type.GetProperty(nameof(Bindable<int>.Value), BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        }

        return null;
    }
}
