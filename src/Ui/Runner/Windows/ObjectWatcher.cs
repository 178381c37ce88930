/*
 * Opens a live view of one heap object's fields. CreateFor sends arrays to ArrayWatcher and any
 * other object here. Loading builds one WatcherEntry per field that the class's
 * GetAllFieldsRecursive returns. Each frame, Update first checks that the object's reference still
 * resolves to this same instance, then copies every readable field into its entry as a long.
 */
using System.Globalization;
using System.Linq;
using java.lang;
using MahoLator.Game.Graphics;
using MahoLator.Game.Ui.Runner.Components;
using MahoLator.Game.Ui.Runner.Windows.WatcherComponents;
using MahoTrans.Runtime;
using MahoTrans.Runtime.Types;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using String = System.String;
using Object = java.lang.Object;
using Array = java.lang.Array;

namespace MahoLator.Game.Ui.Runner.Windows;

public partial class ObjectWatcher : RunnerStandaloneWindow
{
    public static RunnerStandaloneWindow CreateFor(Object obj)
    {
        if (obj is Array array)
            return new ArrayWatcher(array);

        return new ObjectWatcher(obj);
    }

    [Resolved]
    private JvmWrapper jvm { get; set; }

    private readonly Object obj;

    private (Field, WatcherEntry)[] lines;
    private FillFlowContainer flow;
    private bool alive = true;

    private ObjectWatcher(Object obj)
    {
        this.obj = obj;
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        Text = $"Instance fields ({obj.This.Index})";

        lines = obj.JavaClass.GetAllFieldsRecursive().Select(x => (x, new WatcherEntry(x))).ToArray();

        Child = new MLScrollContainer(Direction.Vertical)
        {
            RelativeSizeAxes = Axes.Both,
            Child = flow = new FillFlowContainer
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Direction = FillDirection.Vertical,
                Spacing = new(5),
                ChildrenEnumerable = lines.Select(x => x.Item2)
            }
        };
    }

    protected override void Update()
    {
        base.Update();
        if (!alive)
            return;

        // A null result or a different instance under the same reference both count as deletion;
        // alive then stays false, so the notice is added only once and fields stop refreshing.
        if (jvm.Jvm.ResolveOrNull<Object>(obj.This) != obj)
        {
            alive = false;
            flow.Insert(-1, new SpriteText
            {
                Text = "Object was deleted from the heap.",
                Colour = Colour4.Yellow
            });
            return;
        }

        foreach (var (javaField, entry) in lines)
        {
            var nativeField = javaField.NativeField;
            // A field with no native backing is skipped, so its entry keeps whatever value it last
            // held.
            if (nativeField is null)
                continue;

            // Static fields are read with a null target and instance fields from obj itself.
            object? rawValue = nativeField.IsStatic
                ? nativeField.GetValue(null)
                : nativeField.GetValue(obj);

            // Values become a single long: primitives go through IConvertible (a float 2.7f rounds
            // to 3, true becomes 1), a Reference shows its heap index, and null or anything else
            // shows 0.
            entry.Value = rawValue switch
            {
                null => 0,
                System.IConvertible convertible => convertible.ToInt64(CultureInfo.InvariantCulture),
                Reference reference => reference.Index,
                _ => 0
            };
        }
    }
}
