/*
 * Displays one watched JVM value, either a field or a numbered slot, formatted according to its
 * primitive type. Value assignments that equal the previous value are skipped, so the text is
 * rebuilt only on change. Object entries get a focus body that receives pointer input; clicking
 * one with a non-zero reference opens a watcher window for the resolved object.
 */
using System;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoTrans.Runtime;
using MahoTrans.Runtime.Types;
using MahoTrans.Utils;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using osuTK;

namespace MahoLator.Game.Ui.Runner.Windows.WatcherComponents;

public partial class WatcherEntry : BelleLabelWrapper{
    private readonly SpriteText text;
    private readonly PrimitiveType primitive;
    private readonly BelleMultiFocusBody? body;
    [Resolved]
    private JvmWrapper jvm { get; set; }
    [Resolved]
    private RunnerScreen runnerScreen { get; set; }

    public WatcherEntry(Field field){
        Label = field.ClassName.Replace('/', '.') + "." + field.Descriptor.Name;
        // The first descriptor character decides the type; only object types get a body, which is
        // the sole part that accepts pointer input.
        primitive = DescriptorUtils.ParseDescriptor(field.Descriptor.Descriptor[0]);
        if(primitive == PrimitiveType.Object){
            Add(body = new());
        }
        Add(text = new());
    }

    public WatcherEntry(PrimitiveType type, int index){
        Label = $"{index}";
        primitive = type;
        if(primitive == PrimitiveType.Object){
            Add(body = new());
        }
        Add(text = new());
    }

    /// <summary>
    /// Starts at 1 rather than 0 so that the Value = 0 in LoadComplete is not skipped and the
    /// initial text is rendered.
    /// </summary>
    private long prevValue = 1;
    public long Value{
        set {
            if(value == prevValue)
                return;
            prevValue = value;
            text.Text = primitive.GetValue(value, jvm.Jvm);
        }
    }

    protected override void LoadComplete(){
        base.LoadComplete();
        Value = 0;
    }

    /// <summary>
    /// Entries without a body return false here, so they never receive clicks.
    /// </summary>
    public override bool ReceivePositionalInputAt(Vector2 screenSpacePos)
        => body?.ReceivePositionalInputAt(screenSpacePos) ?? false;

    protected override bool OnClick(ClickEvent e){
        // A value of 0 is treated as no object; any other value is cast to a Reference and
        // resolved through the JVM.
        if(prevValue != 0 && primitive == PrimitiveType.Object)
            runnerScreen.OpenWindow(ObjectWatcher.CreateFor(jvm.Jvm.ResolveObject((Reference)prevValue)));
        return true;
    }
}
