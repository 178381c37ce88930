/*
 * App bar button contract exposing icon, text, tooltip anchor, action, keybind display, selected
 * and pressed flags, and a way to trigger selection.
 */
#nullable enable

using System;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics;

/// <summary>
/// With this attribute, osu!framework dependency injection can provide an implementation under this
/// interface type.
/// </summary>
[Cached]
public interface IAppBarButton
{
    IconUsage Icon { get; set; }

    public LocalisableString Text { get; set; }

    Anchor TooltipAnchor { get; set; }

    public Action Action { get; set; }

    Drawable KeybindText { get; }

    public bool Selected { get; set; }

    public void TriggerSelect();

    bool Pressed { get; set; }
}
