/*
 * Shows a live view of one Java array in a window, with one WatcherEntry per element, all
 * refreshed every frame from the array's backing store. When the array's reference no longer
 * resolves to this same object, the view switches once to a deletion notice and stops refreshing.
 */
using System;
using System.Globalization;
using System.Linq;
using MahoLator.Game.Graphics;
using MahoLator.Game.Ui.Runner.Components;
using MahoLator.Game.Ui.Runner.Windows.WatcherComponents;
using MahoTrans.Runtime;
using MahoTrans.Utils;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Windows;

public partial class ArrayWatcher : RunnerStandaloneWindow
{
    private readonly java.lang.Array obj;

    [Resolved]
    private JvmWrapper jvm { get; set; } = null!;

    private WatcherEntry[] lines = null!;
    private bool alive = true;

    public ArrayWatcher(java.lang.Array obj)
    {
        this.obj = obj;
    }

    [BackgroundDependencyLoader]
    private void load()
    {
        Text = $"Array ({obj.This.Index})";

        // The element type comes from the first character after the leading '[' marks of the class
        // name, so for "[[I" the character 'I' is parsed.
        var arrayType = DescriptorUtils.ParseDescriptor(obj.JavaClass.Name.Split('[', StringSplitOptions.RemoveEmptyEntries)[0][0]);
        lines = Enumerable.Range(0, obj.BaseArray.Length).Select(x => new WatcherEntry(arrayType, x)).ToArray();

        Child = new MLScrollContainer(Direction.Vertical)
        {
            RelativeSizeAxes = Axes.Both,
            Child = new FillFlowContainer
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Direction = FillDirection.Vertical,
                Spacing = new Vector2(5),
                ChildrenEnumerable = lines
            }
        };
    }

    protected override void Update()
    {
        base.Update();

        if (!alive)
            return;
        // Comparing the resolved object with the held one also catches an index that now points at
        // another object.
        if (jvm.Jvm.ResolveObject(obj.This) != obj)
        {
            alive = false;
            Child = new SpriteText
            {
                Anchor = Anchor.Centre,
                Origin = Anchor.Centre,
                Text = "Object was deleted."
            };
            return;
        }

        for (int i = 0; i < lines.Length; i++)
        {
            var line = lines[i];
            var element = obj.BaseArray.GetValue(i);
            // Numbers, chars and bools convert through IConvertible, so a double of 2.7 shows as
            // 3. References show their index, and null or anything else shows 0.
            line.Value = element is null ? 0 : element is IConvertible convertible ? convertible.ToInt64(CultureInfo.InvariantCulture) : element is Reference reference ? reference.Index : 0;
        }
    }
}
