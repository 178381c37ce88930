// Stand-in for the engine's IHasCurrentValue<T>: something showing or editing a bindable.
using osu.Framework.Bindables;

namespace osu.Framework.Graphics.UserInterface;

public interface IHasCurrentValue<T>
{
    Bindable<T> Current { get; set; }
}
