// Stand-in for the engine's LocalisableString: a plain string (no translations here).
namespace osu.Framework.Localisation;

public readonly struct LocalisableString : IEquatable<LocalisableString>
{
    /// <summary>
    /// Only a string; osu!framework's Data can also hold translatable data.
    /// </summary>
    public readonly string? Data;

    public LocalisableString(string? data) => Data = data;

    public static implicit operator LocalisableString(string? text) => new(text);

    public static bool IsNullOrEmpty(LocalisableString s) => string.IsNullOrEmpty(s.Data);

    public static bool operator ==(LocalisableString a, LocalisableString b) => a.Equals(b);
    public static bool operator !=(LocalisableString a, LocalisableString b) => !a.Equals(b);
    public bool Equals(LocalisableString other) => (Data ?? "") == (other.Data ?? "");
    public override bool Equals(object? obj) => obj is LocalisableString s && Equals(s);
    public override int GetHashCode() => (Data ?? "").GetHashCode();
    public override string ToString() => Data ?? string.Empty;
}
