using System;
using System.Globalization;
using commonUtils;
using Domination.Net;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Хранилище параметров: объект, чьи свойства - настройки сервера.
    /// </summary>
    public interface IParamsStorage
    {
        string ПолнаяСтрокаНастройки { get; }
        string получитьНастройку(string настройка, string значениеПоУмолчанию);
    }

    public delegate void ParameterChangedHandler(IParamsStorage paramsStorage, string paramName, string value);

    /// <summary>
    /// Base of every object whose properties are settings of a server. Each object names its part of
    /// the key (строкаНастройки) and hands reads and writes to its owner (передатчик) with that part
    /// put in front, so the keys grow up the chain until they reach the root (Соединение), which
    /// reads its copy of the server's dictionary and sends the commands.
    /// </summary>
    public abstract class ПередатчикКомманды : IParamsStorage, IОбъектСоСтрокойНастройки, IИсточникСигнала, System.ComponentModel.IComponent
    {
        /// <summary>
        /// The object inspector's site while the object is in its property grid: Mono's grid asks the
        /// services of the rows' editors and converters of the shown object's own site.
        /// </summary>
        System.ComponentModel.ISite System.ComponentModel.IComponent.Site { get; set; }
        event EventHandler System.ComponentModel.IComponent.Disposed { add { } remove { } }
        void IDisposable.Dispose() { }

        /// <summary>
        /// Key of the title in Windows-1251, kept beside the older caption keys.
        /// </summary>
        public const string Title1251 = "title1251";

        protected ПередатчикКомманды передатчик;
        protected int порядковыйНомер;

        public event ParameterChangedHandler ParameterChanged;

        protected ПередатчикКомманды(ПередатчикКомманды передатчик, int порядковыйНомер)
        {
            this.передатчик = передатчик;
            this.порядковыйНомер = порядковыйНомер;
        }

        protected ПередатчикКомманды(ПередатчикКомманды передатчик)
            : this(передатчик, 0)
        {
        }

        public int ПорядковыйНомер
        {
            get { return порядковыйНомер; }
        }

        /// <summary>
        /// This object's part of the settings key, relative to its owner.
        /// </summary>
        protected abstract string строкаНастройки { get; }

        private bool этоКорень
        {
            get { return передатчик == null || ReferenceEquals(передатчик, this); }
        }

        public string ПолнаяСтрокаНастройки
        {
            get { return этоКорень ? строкаНастройки : передатчик.ПолнаяСтрокаНастройки + строкаНастройки; }
        }

        public virtual string СтрокаПредставления
        {
            get { return ToString(); }
        }

        IОбъектСоСтрокойНастройки IОбъектСоСтрокойНастройки.Parent
        {
            get { return этоКорень ? null : передатчик; }
        }

        /// <summary>
        /// The server whose settings these are.
        /// </summary>
        public virtual IСервер Сервер
        {
            get
            {
                if (этоКорень)
                    return null;
                var соединение = передатчик as Соединение;
                if (соединение != null)
                    return соединение.Сервер;
                return передатчик as IСервер ?? передатчик.Сервер;
            }
        }

        public virtual NetAddress Host
        {
            get { return передатчик.Host; }
        }

        Domination.Net.Host IИсточникСигнала.Host
        {
            get { return Host; }
        }

        /// <summary>
        /// Sources sort by their markers (type, then number).
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            var другой = obj as IИсточникСигнала;
            return другой == null ? 1 : Маркер.CompareTo(другой.Маркер);
        }

        #region чтение
        public virtual string получитьНастройку(string настройка, string значениеПоУмолчанию)
        {
            return передатчик.получитьНастройку(строкаНастройки + настройка, значениеПоУмолчанию);
        }

        public string получитьНастройку(string настройка)
        {
            return получитьНастройку(настройка, null);
        }

        public int получитьНастройкуInt(string настройка, int defaultValue = 0)
        {
            int result;
            string value = получитьНастройку(настройка, null);
            if (value == null || !int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return defaultValue;
            return result;
        }

        public uint получитьНастройкуUInt(string настройка, uint значениеПоУмолчанию = 0)
        {
            uint result;
            string value = получитьНастройку(настройка, null);
            if (value == null || !uint.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return значениеПоУмолчанию;
            return result;
        }

        /// <summary>
        /// Any non-zero number reads as true; a missing or unreadable setting as the default.
        /// </summary>
        public bool получитьНастройкуBool(string настройка, bool значениеПоУмолчанию = false)
        {
            return получитьНастройкуInt(настройка, значениеПоУмолчанию ? 1 : 0) != 0;
        }

        public virtual bool IsStringValue(string setting)
        {
            return передатчик.IsStringValue(строкаНастройки + setting);
        }

        /// <summary>
        /// The title stored in 1251 if the server holds one, otherwise the value under the older key,
        /// otherwise null.
        /// </summary>
        protected string GetTitle1251(string настройкаНазвания)
        {
            string title = получитьНастройку(Title1251, null);
            if (!string.IsNullOrEmpty(title))
                return title;
            title = получитьНастройку(настройкаНазвания, null);
            return string.IsNullOrEmpty(title) ? null : title;
        }
        #endregion

        #region запись
        /// <summary>
        /// Asks the server for the current value of the setting.
        /// </summary>
        public virtual void запроситьНастройку(string настройка)
        {
            передатчик.запроситьНастройку(строкаНастройки + настройка);
        }

        /// <summary>
        /// Sets the value in the local dictionary and sends it; the two differ where the wire needs
        /// another encoding than the one kept.
        /// </summary>
        protected virtual void изменитьНастройкуInternal(string настройка, string valueToSet, string valueToSend)
        {
            передатчик.изменитьНастройкуInternal(строкаНастройки + настройка, valueToSet, valueToSend);
        }

        /// <summary>
        /// Writes a setting at another object of the chain (a root setting of the server).
        /// </summary>
        protected static void изменитьНастройкуВ(ПередатчикКомманды владелец, string настройка, string valueToSet, string valueToSend)
        {
            владелец.изменитьНастройкуInternal(настройка, valueToSet, valueToSend);
        }

        public void изменитьНастройку(string настройка, string value)
        {
            string quoted = value == null ? null : "\"" + value + "\"";
            изменитьНастройкуInternal(настройка, quoted, quoted);
        }

        public void изменитьНастройку(string настройка, int value)
        {
            string s = value.ToString(CultureInfo.InvariantCulture);
            изменитьНастройкуInternal(настройка, s, s);
        }

        public void изменитьНастройку(string настройка, uint value)
        {
            string s = value.ToString(CultureInfo.InvariantCulture);
            изменитьНастройкуInternal(настройка, s, s);
        }

        public void изменитьНастройку(string настройка, bool value)
        {
            изменитьНастройку(настройка, value ? 1 : 0);
        }

        /// <summary>
        /// The title is kept as typed and sent re-encoded to 1251, the way the server stores it.
        /// </summary>
        protected void SetTitle1251(string value)
        {
            if (value == null)
                return;
            изменитьНастройкуInternal(Title1251, "\"" + value + "\"", "\"" + DominationEncoding.ReencodeFrom1251(value) + "\"");
        }

        public virtual void стеретьНастройку(string настройка)
        {
            передатчик.стеретьНастройку(строкаНастройки + настройка);
        }
        #endregion

        #region разбор настроек, пришедших с сервера
        /// <summary>
        /// Offered every setting that arrives; true when this object took it.
        /// </summary>
        public virtual bool опознатьНастройку(string настройка, string value)
        {
            if (!настройка.StartsWith(строкаНастройки))
                return false;
            OnParameterChanged(настройка.Substring(строкаНастройки.Length), value);
            return true;
        }

        protected void OnParameterChanged(string настройка, string value)
        {
            var handler = ParameterChanged;
            if (handler != null)
                handler(this, настройка, value);
        }

        /// <summary>
        /// The settings object (a macro argument) that stands for this setting key, or null when the
        /// key is not one of this object's.
        /// </summary>
        public virtual ОбъектыНастройки.ОбъектНастройки найтиОбъектНастройки(string настройка, string значение)
        {
            return null;
        }
        #endregion

        /// <summary>
        /// What kind of signal source this object is; objects that are no source stay unknown.
        /// </summary>
        public virtual vi.ТипИсточникаEnum Категория
        {
            get { return vi.ТипИсточникаEnum.Unkn; }
        }

        /// <summary>
        /// The address of this source on its server.
        /// </summary>
        public virtual vi.МаркерИсточника Маркер
        {
            get { return new vi.МаркерИсточника(Host, порядковыйНомер, Категория); }
        }

        /// <summary>
        /// Subscribes to the object's stream; objects with no stream of their own have nothing to do.
        /// </summary>
        public virtual void подключиться()
        {
        }

        public virtual void отключиться()
        {
        }
    }
}
