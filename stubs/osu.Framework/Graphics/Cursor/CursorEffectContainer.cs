// Stand-in for the engine's cursor-effect containers: finding the hovered targets and showing tooltips for them.
using osu.Framework.Graphics.Containers;
using osu.Framework.Localisation;
using osuTK;

namespace osu.Framework.Graphics.Cursor;

public abstract partial class CursorEffectContainer<TSelf, TTarget> : Container
    where TSelf : CursorEffectContainer<TSelf, TTarget>
    where TTarget : class
{
    /// <summary>The hovered drawables that are TTarget and belong to this container (not to a nested one of the same kind), front-most first.</summary>
    protected IEnumerable<TTarget> FindTargets()
    {
        var input = GetContainingInputManager();
        if (input == null) return [];

        return input.HoveredDrawables.Where(d => d is TTarget && d.IsPresent && d.FindClosestParent<TSelf>() == this).Cast<TTarget>().ToList();
    }
}

public interface ITooltip
{
    void Move(Vector2 pos);
    void Show();
    void Hide();
}

public interface ITooltip<in T> : ITooltip
{
    void SetContent(T content);
}

public abstract partial class TooltipContainer : CursorEffectContainer<TooltipContainer, ITooltip>
{
    private ITooltip tooltip;
    private IHasTooltip shown;

    protected abstract ITooltip CreateTooltip();

    protected override void LoadComplete()
    {
        base.LoadComplete();
        AddInternal((Drawable)(tooltip = CreateTooltip()));
    }

    protected override void Update()
    {
        base.Update();

        var input = GetContainingInputManager();
        var target = input?.HoveredDrawables.OfType<IHasTooltip>().FirstOrDefault(t => t is Drawable d && d.IsPresent && d.FindClosestParent<TooltipContainer>() == this
                                                                                        && !string.IsNullOrEmpty(t.TooltipText.ToString()));

        if (target == null)
        {
            if (shown != null) tooltip.Hide();
            shown = null;
            return;
        }

        if (tooltip is ITooltip<LocalisableString> textTooltip) textTooltip.SetContent(target.TooltipText);
        tooltip.Move(ToLocalSpace(input.CurrentState.Mouse.Position) + new Vector2(0, 20));

        // Shown at once in this stub; the engine's TooltipContainer waits for the cursor to rest
        // on the target for a short delay first.
        if (shown != target) tooltip.Show();
        shown = target;
    }
}
