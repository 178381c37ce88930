// Stand-in for the engine's Cached: a validity flag for a computed state.
namespace osu.Framework.Caching;

public class Cached
{
    public bool IsValid { get; private set; }

    public void Validate() => IsValid = true;

    /// <summary>Marks the state stale. Returns whether it was valid before.</summary>
    public bool Invalidate()
    {
        bool was = IsValid;
        IsValid = false;
        return was;
    }
}
