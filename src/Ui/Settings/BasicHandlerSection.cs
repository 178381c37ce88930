/*
 * Builds a settings section for one input handler: a title, an optional description paragraph, and
 * a checkbox bound directly to the handler's Enabled bindable.
 */
namespace MahoLator.Game.Ui.Settings;

using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Handlers;

public partial class BasicHandlerSection : BelleSection
{
    public BasicHandlerSection(InputHandler handler, string? header = null, string? description = null)
    {
        // Uses the handler's own description when no header is given.
        Text = header ?? handler.Description;
        if (description is not null)
        {
            Add(new TextFlowContainer { RelativeSizeAxes = Axes.X, AutoSizeAxes = Axes.Y, Text = description });
        }
        Add(new BelleCheckBox { Text = "Enable inputs from this device", RelativeSizeAxes = Axes.X, Current = handler.Enabled });
    }
}
