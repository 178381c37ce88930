/*
 * Single-method condition checked against a runtime Frame. It returns whether execution must pause
 * there.
 */
#nullable enable

using System.Text.Json;
using System.Text.Json.Serialization;
using MahoTrans.Runtime;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Localisation;

namespace MahoLator.Game.Graphics.Debugger.Conditions;

public interface IPauseCondition
{
    bool MustPause(Frame frame);
}
