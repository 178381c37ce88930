using MahoLator.Game.Graphics.Belle.Bases;
using MahoTrans.Runtime;

namespace MahoLator.Game.Graphics.Debugger;

public partial class DrawableJavaThread : BelleClickableBase
{
    private readonly JavaThread model;
    
    private readonly SpriteIcon icon;
    private readonly SpriteText text;

    /// <summary>
    /// Local bindable bound to the panel's selection, so each row can follow and set it without
    /// holding the panel's one.
    /// </summary>
    private readonly Bindable<JavaThread?> selectedThread = new(null);
    
    [ResolvedAttribute]
    private DebuggerPanel debugger { get; set; } = null!;
    
    public DrawableJavaThread(JavaThread thread)
    {
        model = thread;
        
        
        RelativeSizeAxes = Axes.X;
        Height = 20;
        
        AddInternal(icon = new SpriteIcon
        {
            Icon = FontAwesome.Solid.CodeBranch,
            Size = new(16),
            Y = 2,
            X = 2,
        });
        
        AddInternal(text = new SpriteText
        {
            Text = "Thread #" + thread.ThreadId,
            X = 20,
        });
    }

    protected override void LoadComplete()
    {
        selectedThread.BindTo(debugger.SelectedThread);
        selectedThread.BindValueChanged(e =>
        {
            // Compares by thread id, so a row stays highlighted when the selection is an equal-id
            // thread object.
            var colour = e.NewValue?.ThreadId == model.ThreadId
                ? Colour4.Lime
                : Colour4.White;

            icon.FadeColour(colour, 200, Easing.Out);
            text.FadeColour(colour, 200, Easing.Out);
        }, true);
        
        base.LoadComplete();
    }

    /// <summary>
    /// Writing through the bound copy updates the panel's selection and thus every row and the
    /// explorer.
    /// </summary>
    protected override void SelectAction() => selectedThread.Value = model;
}
