// Stand-in for the window: the console commands (dump, click, rclick, hover, key, type, drop, clip, wait, quit) that drive a host,
// keys and pointer through the keyboard and mouse handlers' switches.
using System.Globalization;
using System.Text;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Handlers;
using osu.Framework.Input.Handlers.Keyboard;
using osu.Framework.Input.Handlers.Mouse;
using osu.Framework.Localisation;
using osu.Framework.Screens;
using osuTK.Input;

namespace osu.Framework.Platform;

public class ConsoleCommandInterpreter
{
    private readonly GameHost host;
    private readonly TextWriter output;

    public ConsoleCommandInterpreter(GameHost host, TextWriter? output = null)
    {
        this.host = host;
        this.output = output ?? host.Output;
    }

    /// <summary>Runs one command line, then one frame. False once the host is exiting.</summary>
    public bool Execute(string line)
    {
        line = line.TrimStart().TrimEnd('\r', '\n');
        int space = line.IndexOf(' ');
        string command = (space < 0 ? line : line[..space]).ToLowerInvariant();
        // Typed and clipboard text is kept as written after the one space that ends the command.
        string raw = space < 0 ? string.Empty : line[(space + 1)..];
        string arg = raw.Trim();

        switch (command)
        {
            case "":
                break;

            case "dump":
                output.Write(Dump());
                break;

            case "click":
            case "rclick":
            case "hover":
                // A switched-off handler delivers no input.
                if (!enabled<MouseHandler>()) break;
                if (!Pointer(arg, command == "hover" ? null : command == "click" ? MouseButton.Left : MouseButton.Right))
                    output.WriteLine($"nothing shows \"{arg}\"");
                break;

            case "key":
                if (enabled<KeyboardHandler>()) host.Root.PressCombination(ParseKeys(arg), hold);
                break;

            case "type":
                if (enabled<KeyboardHandler>()) host.Root.TypeText(raw);
                break;

            case "drop":
                (host.Window as ConsoleWindow)?.Drop(arg);
                break;

            case "clip":
                host.Clipboard.SetText(raw);
                break;

            case "wait":
                host.RunFor(double.Parse(arg, CultureInfo.InvariantCulture));
                break;

            case "quit":
                host.Exit();
                return false;

            default:
                output.WriteLine($"unknown command: {command}");
                break;
        }

        host.RunFrame();
        return !host.ExitRequested;
    }

    /// <summary>How long a tap holds its key or button down, in the host's time, as a real press lasts some tens of milliseconds.</summary>
    public const double TAP_MILLISECONDS = 50;

    private void hold() => host.RunFor(TAP_MILLISECONDS);

    private bool enabled<T>() where T : InputHandler => host.AvailableInputHandlers.OfType<T>().All(h => h.Enabled.Value);

    /// <summary>Parses "Control+V", "Enter", "F7" or "a" into keys.</summary>
    public static IEnumerable<InputKey> ParseKeys(string combo) =>
        combo.Split('+', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(k => k.ToLowerInvariant() switch
        {
            "ctrl" => InputKey.Control,
            "esc" => InputKey.Escape,
            "del" => InputKey.Delete,
            "cmd" or "win" => InputKey.Super,
            _ when k.Length == 1 && char.IsDigit(k[0]) => InputKey.Number0 + (k[0] - '0'),
            _ => Enum.Parse<InputKey>(k, true),
        }).ToList();

    private static bool shown(Drawable d) => d.IsPresent && d.LoadState >= LoadState.Ready && !(d is IScreen s && !s.IsCurrentScreen());

    /// <summary>Every shown drawable in draw order with its depth among shown texts.</summary>
    private IEnumerable<Drawable> shownDrawables(Drawable root)
    {
        if (!shown(root)) yield break;
        yield return root;
        if (root is CompositeDrawable c)
            foreach (var child in c.InternalChildren.ToList())
            foreach (var d in shownDrawables(child))
                yield return d;
    }

    private static readonly System.Collections.Concurrent.ConcurrentDictionary<Type, System.Reflection.PropertyInfo?> labels = new System.Collections.Concurrent.ConcurrentDictionary<Type, System.Reflection.PropertyInfo?>();

    /// <summary>The drawable's own text: IHasText, else a public readable Text property (a button's label).</summary>
    private static string? textOf(Drawable d)
    {
        string? text;
        if (d is IHasText t) text = t.Text.ToString();
        else
        {
            var p = labels.GetOrAdd(d.GetType(), type => type.GetProperties().FirstOrDefault(x => x.Name == "Text" && x.GetMethod != null && x.GetIndexParameters().Length == 0
                                                                                                && (x.PropertyType == typeof(string) || x.PropertyType == typeof(LocalisableString))));
            text = p?.GetValue(d)?.ToString();
        }

        return string.IsNullOrEmpty(text) ? null : text;
    }

    private static string? tooltipOf(Drawable d) => d is IHasTooltip t && !string.IsNullOrEmpty(t.TooltipText.ToString()) ? t.TooltipText.ToString() : null;

    /// <summary>The current screen's type, the title, then each shown text, indented by how many shown texts enclose it.</summary>
    public string Dump()
    {
        var sb = new StringBuilder();
        var stack = shownDrawables(host.Root).OfType<ScreenStack>().FirstOrDefault();
        sb.AppendLine($"screen: {stack?.CurrentScreen?.GetType().Name ?? "none"}");
        sb.AppendLine($"title: {host.Window?.Title ?? host.Name}");

        dump(host.Root, 0, sb);
        return sb.ToString();
    }

    private void dump(Drawable d, int depth, StringBuilder sb, string? shownAbove = null)
    {
        // Present but see-through (kept present only to keep updating) is not visible.
        if (!shown(d) || d.Alpha <= 0) return;

        string? text = textOf(d), tip = tooltipOf(d);
        // Text that an enclosing line already shows (a text flow's words) is not repeated.
        if (text != null && shownAbove != null && shownAbove.Contains(text)) text = null;
        if (text != null || tip != null)
        {
            string name = d.GetType().Name;
            sb.Append(' ', depth++ * 2).Append(name.Split('`')[0]).Append(": ").Append(text ?? string.Empty);
            if (tip != null) sb.Append(text == null ? "" : " ").Append($"(tooltip: {tip})");
            if (d.HasFocus) sb.Append(" [focused]");
            sb.AppendLine();
            if (text != null) shownAbove = text;
        }

        // A text box with text shows it on its own line; its character sprites are not repeated.
        if (d is ITextInputTarget && text != null) return;

        if (d is CompositeDrawable c)
            foreach (var child in c.InternalChildren.ToList())
                dump(child, depth, sb, shownAbove);
    }

    /// <summary>The drawable and its ancestors, nearest first.</summary>
    private static List<Drawable> chain(Drawable d)
    {
        var list = new List<Drawable>();
        for (Drawable? p = d; p != null; p = p.Parent) list.Add(p);
        return list;
    }

    private static bool handlesClick(Drawable d) => d is ClickableContainer || d.HandlesClicks;

    /// <summary>Finds the front-most shown drawable whose text or tooltip contains <paramref name="text"/>, preferring ones a click reaches; clicks it or only hovers.</summary>
    public bool Pointer(string text, MouseButton? button)
    {
        var matches = shownDrawables(host.Root)
                      .Where(d => (textOf(d) ?? string.Empty).Contains(text, StringComparison.OrdinalIgnoreCase)
                                  || (tooltipOf(d) ?? string.Empty).Contains(text, StringComparison.OrdinalIgnoreCase))
                      .Reverse().ToList();
        if (matches.Count == 0) return false;

        var target = matches.FirstOrDefault(m => chain(m).Any(c => button == null ? c.HandlePositionalInput : handlesClick(c))) ?? matches[0];
        var targets = chain(target).Where(c => c.HandlePositionalInput || c == target || c is KeyBindingContainer).ToList();

        host.Root.MoveMouseTo(target.ScreenSpaceDrawQuad.Centre, targets);
        if (button != null) host.Root.Click(button.Value, targets, hold);
        return true;
    }
}
