namespace MahoLator.Game.Utils;

public static class NamingUtils
{
    /// <summary>
    /// Returns the wanted name if it is free, else the first free of "name (2)", "name (3)" and so
    /// on. Names are compared ignoring case, because some file systems do.
    /// </summary>
    public static string GetNextBestName(IEnumerable<string> existing, string wanted)
    {
        var taken = existing.ToHashSet(StringComparer.OrdinalIgnoreCase);
        if (!taken.Contains(wanted))
            return wanted;

        for (var i = 2;; i++)
        {
            var name = $"{wanted} ({i})";
            if (!taken.Contains(name))
                return name;
        }
    }
}
