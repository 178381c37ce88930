// Stand-in for the engine's TextBox: typed characters go through CanAddCharacter into Current, Enter commits, Backspace deletes.
using osu.Framework.Bindables;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input;
using osu.Framework.Input.Events;
using osu.Framework.Localisation;
using osuTK;
using osuTK.Input;

namespace osu.Framework.Graphics.UserInterface;

public abstract partial class TextBox : Container, IHasCurrentValue<string>, IHasText, ITextInputTarget
{
    public delegate void OnCommitHandler(TextBox sender, bool newText);

    public event OnCommitHandler OnCommit;

    private readonly BindableWithCurrent<string> current = new(string.Empty);
    private readonly FillFlowContainer characters;
    private readonly SpriteText placeholder;
    private readonly Caret caret;
    private string shownText = string.Empty;
    private string lastCommitText = string.Empty;

    public Container TextContainer { get; }

    public bool CommitOnFocusLost { get; set; }

    /// <summary>The most characters the text may hold; null for no limit.</summary>
    public int? LengthLimit { get; set; }

    protected virtual float LeftRightPadding => 5;

    /// <summary>
    /// AllowIme is never read in this stub, so IME composition is not handled. The engine's TextBox
    /// uses this value to decide whether to enable IME input while it has focus.
    /// </summary>
    protected virtual bool AllowIme => true;

    protected TextBox()
    {
        Add(TextContainer = new Container
        {
            RelativeSizeAxes = Axes.Both,
            Anchor = Anchor.CentreLeft,
            Origin = Anchor.CentreLeft,
            Padding = new MarginPadding { Horizontal = LeftRightPadding },
            Children =
            [
                placeholder = CreatePlaceholder(),
                characters = new FillFlowContainer { AutoSizeAxes = Axes.Both, Direction = FillDirection.Horizontal, Anchor = Anchor.CentreLeft, Origin = Anchor.CentreLeft },
                caret = CreateCaret(),
            ],
        });
        placeholder.Anchor = placeholder.Origin = Anchor.CentreLeft;
        current.BindValueChanged(e => updateText(e.NewValue ?? string.Empty));
    }

    public Bindable<string> Current
    {
        get => current.Current;
        set => current.Current = value;
    }

    public string Text
    {
        get => Current.Value;
        set => Current.Value = value ?? string.Empty;
    }

    LocalisableString IHasText.Text
    {
        get => Text;
        set => Text = value.ToString();
    }

    public LocalisableString PlaceholderText
    {
        get => placeholder.Text;
        set => placeholder.Text = value;
    }

    public override bool AcceptsFocus => true;

    protected virtual bool CanAddCharacter(char character) => !char.IsControl(character);

    protected virtual Drawable GetDrawableCharacter(char c) => new SpriteText { Text = c.ToString() };

    protected virtual void NotifyInputError()
    {
    }

    protected virtual SpriteText CreatePlaceholder() => new SpriteText();

    protected abstract Caret CreateCaret();

    /// <summary>Types text at the end, as the keyboard would: rejected characters are dropped with an input error.</summary>
    public void TypeText(string text)
    {
        if (Current.Disabled)
        {
            NotifyInputError();
            return;
        }

        var accepted = new string(text.Where(c => CanAddCharacter(c) || notifyRejected()).ToArray());
        if (LengthLimit is int limit && Text.Length + accepted.Length > limit)
        {
            accepted = accepted[..Math.Max(0, limit - Text.Length)];
            NotifyInputError();
        }

        if (accepted.Length > 0) Text += accepted;

        bool notifyRejected()
        {
            NotifyInputError();
            return false;
        }
    }

    /// <summary>Keeps the common prefix of the shown characters, hides the removed ones and adds the new ones.</summary>
    private void updateText(string text)
    {
        int common = 0;
        while (common < shownText.Length && common < text.Length && shownText[common] == text[common]) common++;

        foreach (var d in characters.Children.Skip(common).ToArray())
            characters.Remove(d, true);

        foreach (char c in text.Skip(common))
        {
            var d = GetDrawableCharacter(c);
            characters.Add(d);
            d.Show();
        }

        shownText = text;
        if (text.Length == 0) placeholder.Show();
        else placeholder.Hide();
        if (HasFocus) showCaret();
    }

    private void showCaret() => caret.DisplayAt(new Vector2(characters.Children.Sum(c => c.DrawWidth), 0), null);

    private void commit()
    {
        bool newText = Text != lastCommitText;
        lastCommitText = Text;
        // This stub always releases focus on commit. The engine's TextBox releases focus only when
        // ReleaseFocusOnCommit is set, which it is by default.
        if (HasFocus) GetContainingInputManager()?.ChangeFocus(null);
        OnCommit?.Invoke(this, newText);
    }

    protected override bool OnClick(ClickEvent e)
    {
        GetContainingInputManager()?.ChangeFocus(this);
        return true;
    }

    protected override bool OnKeyDown(KeyDownEvent e)
    {
        if (!HasFocus) return false;

        switch (e.Key)
        {
            case Key.Enter:
            case Key.KeypadEnter:
                commit();
                return true;

            // This stub tracks no caret position and no selection, so Backspace always removes the
            // last character. In the engine, Backspace deletes the selection if there is one, and
            // otherwise the character before the caret.
            case Key.BackSpace:
                if (Text.Length == 0 || Current.Disabled) NotifyInputError();
                else Text = Text[..^1];
                return true;

            case Key.Escape:
                GetContainingInputManager()?.ChangeFocus(null);
                return true;
        }

        return base.OnKeyDown(e);
    }

    protected override void OnFocus(FocusEvent e)
    {
        base.OnFocus(e);
        showCaret();
    }

    protected override void OnFocusLost(FocusLostEvent e)
    {
        base.OnFocusLost(e);
        caret.Hide();
        if (CommitOnFocusLost && Text != lastCommitText) commit();
    }
}

public abstract partial class Caret : CompositeDrawable
{
    public abstract void DisplayAt(Vector2 position, float? selectionWidth);
}
