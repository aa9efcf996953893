/*
 * Command bar contract. AddCommand builds a command from text, icon, tooltip, tag and an action,
 * and returns an ICommandUI handle whose text, enabled and visible state stay editable while its
 * Tag is read-only. RemoveCommand takes that same handle back.
 */
using System;
using System.Drawing;

namespace ВидеоКлиент.UI
{
    public interface ICommandBar
    {
        ICommandUI AddCommand(
            string text,
            Image icon,
            string toolTip,
            object tag,
            Action<ICommandUI> action);

        void RemoveCommand(ICommandUI command);
    }

    public interface ICommandUI
    {
        string Text
        {
            get;
            set;
        }

        bool Enabled
        {
            get;
            set;
        }

        bool Visible
        {
            get;
            set;
        }

        /// <summary>
        /// Специальные метки для комманд (для идентификации и тонкой настройки)
        /// </summary>
        object Tag
        {
            get;
        }
    }
}
