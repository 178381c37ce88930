// Stand-in for the engine's Clipboard, with the in-memory one the console host uses.
namespace osu.Framework.Platform;

public abstract class Clipboard
{
    public abstract string? GetText();
    public abstract void SetText(string text);
}

public class InMemoryClipboard : Clipboard
{
    private string? text;

    public override string? GetText() => text;
    public override void SetText(string text) => this.text = text;
}

public enum WindowState
{
    Normal,
    Minimised,
}
