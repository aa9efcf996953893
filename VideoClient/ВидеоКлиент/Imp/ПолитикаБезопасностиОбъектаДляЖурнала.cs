/*
 * Re-declares the four rights of the base policy so each can carry its own property-grid editor.
 * Values still go to and from the base, so the server's limit and the connect dependency still
 * apply. The new members hide the base ones rather than override them, so code that holds the row
 * as the base type calls the base members.
 */
using System.ComponentModel;
using System.Drawing.Design;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The journal's row: it can be read and played back, not configured or controlled.
    /// </summary>
    public class ПолитикаБезопасностиОбъектаДляЖурнала : ПолитикаБезопасностиОбъектаДляНастройки
    {
        public ПолитикаБезопасностиОбъектаДляЖурнала(IПолитикаБезопасностиОбъекта политика, IПолитикаБезопасностиОбъекта политикаСервера)
            : base(политика, политикаСервера)
        {
        }

        /// <summary>
        /// The setters still go through base, so every switch raises ПолитикаИзменена as before.
        /// </summary>
        [Editor(typeof(ПолитикаБезопасностиЖурнала_ПодключениеEditor), typeof(UITypeEditor))]
        public new bool Подключение
        {
            get { return base.Подключение; }
            set { base.Подключение = value; }
        }

        /// <summary>
        /// Настройка and Управление both use ПолитикаБезопасностиОбъекта_НевидимоEditor, while
        /// Подключение and Воспроизведение_Архива have journal-specific editors.
        /// </summary>
        [Editor(typeof(ПолитикаБезопасностиОбъекта_НевидимоEditor), typeof(UITypeEditor))]
        public new bool Настройка
        {
            get { return base.Настройка; }
            set { base.Настройка = value; }
        }

        [Editor(typeof(ПолитикаБезопасностиЖурнала_Воспроизведение_АрхиваEditor), typeof(UITypeEditor))]
        public new bool Воспроизведение_Архива
        {
            get { return base.Воспроизведение_Архива; }
            set { base.Воспроизведение_Архива = value; }
        }

        [Editor(typeof(ПолитикаБезопасностиОбъекта_НевидимоEditor), typeof(UITypeEditor))]
        public new bool Управление
        {
            get { return base.Управление; }
            set { base.Управление = value; }
        }
    }
}
