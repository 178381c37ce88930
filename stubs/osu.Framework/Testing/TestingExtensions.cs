// Stand-in for osu!framework's testing helpers.
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace osu.Framework.Testing;

public static class TestingExtensions
{
    /// <summary>All descendants of the drawable that are of type T, in tree order.</summary>
    public static IEnumerable<T> ChildrenOfType<T>(this Drawable drawable)
    {
        if (drawable is not CompositeDrawable c) yield break;
        foreach (var child in c.InternalChildren.ToList())
        {
            if (child is T t) yield return t;
            foreach (var d in child.ChildrenOfType<T>()) yield return d;
        }
    }
}
