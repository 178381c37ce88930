/*
 * Base for numeric text fields that keeps the typed text and a numeric bindable in step both ways.
 * Text is parsed by the subclass's TryParse into the number, and number changes are written back
 * as text through Format. Committing, including on focus loss, rewrites the text from the last
 * valid number.
 */
using System;
using osu.Framework.Bindables;
using osu.Framework.Graphics.UserInterface;

// ReSharper disable StaticMemberInGenericType

namespace MahoLator.Game.Graphics.Belle.Fields;

public abstract partial class BelleNumberField<T> : BelleTextField
    where T : struct, IComparable<T>, IConvertible, IEquatable<T>
{
    protected readonly BindableNumberWithCurrent<T> CurrentValue = new();

    /// <summary>
    /// Set while a text change is pushing a parsed value, so that value is not formatted straight
    /// back into the text being typed.
    /// </summary>
    private bool isEditing;

    protected BelleNumberField()
    {
    }

    protected override bool AllowIme => false;

    protected override bool CanAddCharacter(char character)
    {
        // Only allow number input
        if (char.IsAsciiDigit(character)) return true;
        return character == '-' && AllowNegative;
    }

    public BindableNumber<T> CurrentNumber
    {
        get => (BindableNumber<T>) CurrentValue.Current;
        set => CurrentValue.Current = value;
    }

    protected abstract bool TryParse(string str, out T val);
    public abstract bool AllowNegative { get; }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        CommitOnFocusLost = true;

        // When the Current field is changed from outside
        Current.BindValueChanged(e =>
        {
            if (string.IsNullOrEmpty(e.NewValue)) return;
            isEditing = true;

            if (TryParse(e.NewValue, out var val))
            {
                CurrentValue.Value = val;
                ChangeErrorState(false);
            }
            else
            {
                // A lone '-' begins a negative number, so only other unparsable text is flagged,
                // and the number keeps its last valid value.
                ChangeErrorState(e.NewValue != "-");
            }

            isEditing = false;
        }, false);

        // When the CurrentNumber field is changed from outside
        CurrentValue.BindValueChanged(e =>
        {
            // For example, typing '1.50' sets 1.5 without the text being rewritten to '1.5'
            // mid-typing.
            if (!isEditing) updateTextFromBindable();
        }, true);

        // OnCommit from outside
        OnCommit += (_, _) => updateTextFromBindable();
    }

    private void updateTextFromBindable()
    {
        Current.Value = Format(CurrentValue.Value);
        ChangeErrorState(false);
    }

    /// <summary>
    ///     Turn T value into string used as display
    /// </summary>
    protected virtual string Format(T val)
    {
        return val.ToString();
    }
}
