/*
 * Describes a drawable screen that supplies, as an array, the import handlers it accepts.
 */
using osu.Framework.Allocation;
using osu.Framework.Extensions.ObjectExtensions;
using osu.Framework.Graphics;
using osu.Framework.Screens;
using osu.Framework.Graphics.Containers;
using osu.Framework.Bindables;
using MahoLator.Game.Models;
using MahoLator.Game.Ui.Runner.Components;
using osu.Framework.Input.Events;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Extensions;
using osu.Framework.Input;

namespace MahoLator.Game.Ui;

/// <summary>
/// [Cached] lets osu!framework dependency injection resolve an implementing screen through this
/// interface.
/// </summary>
[Cached]
public interface IScreenWithHeader : IScreen, IDrawable
{
    public ImportHandler[] GetImportHandlers();
}
