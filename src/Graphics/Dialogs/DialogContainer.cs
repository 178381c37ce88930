/*
 * Creates each kind of dialog on request and shows it as the single internal child, so pushing a
 * new dialog replaces, and discards, any dialog still open.
 */
using System;
using MahoLator.Game.Models;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Localisation;
using osu.Framework.Input.Bindings;
namespace MahoLator.Game.Graphics.Dialogs
{
    public partial class DialogContainer : CompositeDrawable, IDialogContainer
    {
        public DialogContainer()
        {
            RelativeSizeAxes = Axes.Both;
        }

        /// <summary>
        /// Without a cancel label this overload falls back to "Cancel".
        /// </summary>
        public void Push(string title, params MLMenuItem[] buttons) => InternalChild = new ChoiceDialogBox(title, buttons, "Cancel");

        public void Push(string title, string cancelText, params MLMenuItem[] buttons) => InternalChild = new ChoiceDialogBox(title, buttons, cancelText);

        public void PushYesNo(string title, string text, Action action, string yes, string no) => InternalChild = new SimpleDialogBox(title, text, action, yes, no);

        /// <summary>
        /// Defaults the confirm and decline labels to "Ok" and "Cancel".
        /// </summary>
        public void PushYesNo(string title, string text, Action action) => PushYesNo(title, text, action, "Ok", "Cancel");

        /// <summary>
        /// A null initial text is passed on as an empty string.
        /// </summary>
        public void PushText(string title, string actionText, Action<string> action, string text = null) => InternalChild = new TextDialogBox(title, text ?? string.Empty, action, actionText);

        public void PushImport(ImportHandler[] handlers) => InternalChild = new ImportDialogBox(handlers);

        /// <summary>
        /// Forwards remove unchanged; when it is null the binding dialog shows no remove button.
        /// </summary>
        public void PushBinding(LocalisableString action, KeyCombination? current, Action<KeyCombination> onChange, Action remove = null) => InternalChild = new BindingDialogBox(action, current, onChange, remove);
    }
}
