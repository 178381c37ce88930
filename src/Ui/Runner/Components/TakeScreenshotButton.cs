/*
 * Runner bar button bound to TakeScreenshot that captures and saves a screenshot through the
 * screenshot manager.
 */
using MahoLator.Game.Graphics;
using MahoLator.Game.Input;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Ui.Runner.Components;

public partial class TakeScreenshotButton : RunnerBarButton
{
	public TakeScreenshotButton() : base(RunnerAction.TakeScreenshot)
	{
		Icon = FontAwesome.Solid.Camera;
		Action = take;
	}

	[Resolved]
	private IToastsContainer toasts { get; set; } = null!;

	[Resolved]
	private ScreenshotManager screenshotManager { get; set; } = null!;

	private void take()
	{
		// A confirmation toast appears only when TakeAndSave reports success, and a failure shows
		// nothing here.
		if (screenshotManager.TakeAndSave())
		{
			toasts.Confirm(this);
		}
	}
}
