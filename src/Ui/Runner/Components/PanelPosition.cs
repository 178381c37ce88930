/*
 * Names where a runner panel sits: docked left, bottom, right, or floating.
 */
namespace MahoLator.Game.Ui.Runner.Components;

public enum PanelPosition
{
    Left,
    Bottom,
    Right,
    Floating,
}
