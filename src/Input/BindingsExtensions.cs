/*
 * Stores customizable input bindings as a plain UTF-8 text file in the host's "keybinds" storage
 * directory and reads them back. It also builds a horizontal row that shows the key combinations
 * bound to one action. Each line of the file is the action's integer value, one space, then the
 * key combination's string form. Saving and loading find the file through the same name, the
 * bindings' FileName plus ".txt". That name has to match for a saved file to be found on the next
 * load.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MahoLator.Game.Graphics;
using osu.Framework.Bindables;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Bindings;
using osu.Framework.IO.Stores;
using osu.Framework.Platform;
using osu.Framework.Extensions;
using osu.Framework.Extensions.ObjectExtensions;
using osu.Framework.Logging;

namespace MahoLator.Game.Input;

public static class BindingsExtensions
{
    /// <summary>
    /// Save bindings as a text file.
    /// </summary>
    /// <param name="bindings">Input bindings</param>
    /// <param name="host">Game host providing <see cref="Storage"/></param>
    /// <typeparam name="T">Input action type, must be an enum type</typeparam>
    public static void SaveToFile<T>(this ICustomizableBindings<T> bindings, GameHost host) where T : struct, Enum
    {
        using Stream stream = GetKeybindsStorage(host).GetStream(bindings.getFileName(), FileAccess.Write, FileMode.Create);
        // Lines are joined with '\n' and no newline follows the last one, so an empty binding set
        // writes an empty file.
        string content = string.Join('\n', bindings.AllBindings.Select(x =>
        {
            // The enum value is written as its underlying integer rather than its name. For
            // example, an action whose value is 3 becomes "3 " followed by the combination text.
            int action = ((IConvertible)x.Action).ToInt32(CultureInfo.InvariantCulture);
            return $"{action.ToString()} {x.KeyCombination.ToString()}";
        }));
        // FileMode.Create truncates any existing file, so each save replaces the whole set of
        // bindings.
        stream.Write(Encoding.UTF8.GetBytes(content));
    }

    /// <summary>
    /// Load bindings from a text file. Resets bindings to defaults if the file is not found.
    /// </summary>
    /// <param name="bindings">Input bindings</param>
    /// <param name="host">Game host providing <see cref="Storage"/></param>
    /// <typeparam name="T">Input action type, must be an enum type</typeparam>
    public static void LoadFromFile<T>(this ICustomizableBindings<T> bindings, GameHost host) where T : struct, Enum
    {
        var storage = GetKeybindsStorage(host);
        string filename = bindings.getFileName();

        // A missing file counts as "never customized", and the defaults are applied instead of an
        // empty set.
        if (!storage.Exists(filename))
        {
            bindings.ResetToDefault();
            return;
        }

        // Current bindings are cleared before the file's lines are added, so the file alone
        // defines the result.
        bindings.Reset();

        using Stream stream = storage.OpenRead(filename);
        string content = Encoding.UTF8.GetString(stream.ReadAllBytesToArray());
        string[] lines = content.Split('\n');
        foreach (string line in lines)
        {
            // This also skips any empty or whitespace-only line.
            if (string.IsNullOrWhiteSpace(line)) continue;

            // The limit of 2 splits only at the first space, so the rest of the line stays whole
            // as the combination text.
            string[] parts = line.Split(' ', 2);
            // Enum.TryParse accepts the numeric strings written by SaveToFile. Text that is
            // neither a number nor a member name aborts the load partway, after the reset above.
            if (!Enum.TryParse(parts[0], out T action)) throw new ArgumentException();

            var combination = new KeyCombination(parts[1]);
            bindings.Add(combination, action);
        }
    }

    static string getFileName<T>(this ICustomizableBindings<T> bindings) where T : struct, Enum
    {
        return bindings.FileName + ".txt";
    }

    public static Storage GetKeybindsStorage(this GameHost host) => host.Storage.GetStorageForDirectory("keybinds");

    public static FillFlowContainer GetBindings<T>(this ICustomizableBindings<T> bindings, T action)
    {
        var fill = new FillFlowContainer
        {
            Direction = FillDirection.Horizontal,
            AutoSizeAxes = osu.Framework.Graphics.Axes.X,
            Height = 32,
            Spacing = new osuTK.Vector2(5f),
        
            ChildrenEnumerable = bindings.GetForAction(action).Select(y => new DrawableKeyCombination
            {
                Combination = y.KeyCombination
            })
        };

        // When the action has no bindings, a text placeholder fills the row so it does not
        // collapse to zero width.
        if (fill.Count == 0)
        {
            fill.Add(new SpriteText
            {
                Text = @"No keys bound.",
                Margin = new osu.Framework.Graphics.MarginPadding(6),
            });
        }

        return fill;
    }
}
