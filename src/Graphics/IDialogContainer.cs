/*
 * Dialog host contract for pushing menu, yes/no, text input, import and key binding dialogs.
 * Overloads add custom cancel or button labels.
 */
using System;
using osu.Framework.Input.Bindings;
using osu.Framework.Localisation;
using MahoLator.Game.Graphics.Belle;
using MahoLator.Game.Graphics.Belle.Bodies;
using MahoLator.Game.Models;

namespace MahoLator.Game.Graphics;

public interface IDialogContainer
{
    void Push(string title, params MLMenuItem[] buttons);
    void Push(string title, string cancelText, params MLMenuItem[] buttons);

    void PushYesNo(string title, string text, Action action);
    void PushYesNo(string title, string text, Action action, string yes, string no);
    /// <summary>
    /// The initial text defaults to null. The entered string is handed to the action.
    /// </summary>
    void PushText(string title, string actionText, Action<string> action, string text = null);

    void PushImport(ImportHandler[] handlers);

    /// <summary>
    /// current may be null, and remove defaults to null.
    /// </summary>
    void PushBinding(LocalisableString action, KeyCombination? current, Action<KeyCombination> onChange, Action remove = null);
}
