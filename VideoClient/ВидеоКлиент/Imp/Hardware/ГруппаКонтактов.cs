/*
 * Holds up to four contacts of an IODevices object and rebuilds them from the "enabled" bit mask
 * in its settings. Settings keys under "contacts." come here. "enabled" recreates the contacts and
 * adds them to the tree, "access.read" calls the server's security-settings handler, and other
 * keys are offered to each contact in turn. The constructor subscribes to the server's
 * ContactsChanged event, which passes each new state to every contact when connecting is allowed.
 * Dispose unsubscribes and disposes the contacts. Access checks combine
 * ОбъектСУровнемДоступаHelper with the owning IODevices or the server.
 */
using System;
using System.Collections;
using HWControllers;
using vi;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp.Hardware
{
    public class ГруппаКонтактов : ПередатчикКомманды, ICollection, IDisposable, IГруппаКонтактов, IОбъектСУровнемДоступа
    {
        public IODevices IODevices
        {
            get { return ioDevices; }
        }
        private IODevices ioDevices;
        public Сервер Сервер
        {
            get { return ioDevices.Сервер; }
        }
        public override ТипИсточникаEnum Категория
        {
            get { return ioDevices.Категория; }
        }
        public const int MAX_CONTACTS = 4;
        public const string базоваяCтрокаНастройки = "contacts.";
        protected override string строкаНастройки
        {
            get { return базоваяCтрокаНастройки; }
        }
        const string ACCESS_READ = "access.read";
        public override bool опознатьНастройку(String настройка, String value)
        {
            // The key is expected to start with "contacts."; that many characters are cut off
            // without a check.
            настройка = настройка.Substring(строкаНастройки.Length);
            if (настройка.StartsWith("enabled"))
            {
                // Any key starting with "enabled" rebuilds the contacts from the current mask. The
                // new contacts are then added to the tree.
                найтиКонтакты();
                foreach (Контакт контакт in this)
                    контакт.добавитьСебяВДерево();
                return true;
            }
            if (настройка == ACCESS_READ)
            {
                Сервер.OnИзменениеНастроекБезопасности();
                return true;
            }
            // The first contact that accepts the key stops the search. If none accepts it, the key
            // isn't handled here.
            foreach (Контакт контакт in this)
                if (контакт.опознатьНастройку(настройка, value))
                    return true;
            return false;
        }

        public UInt32 МаскаКонтактов
        {
            get { return получитьНастройкуUInt("enabled"); }
            set { изменитьНастройку("enabled", value); }
        }
        public ПраваНаПодключение Подключение
        {
            // The stored value is converted between the server and application forms by vi.Access,
            // using the server's version; the setter converts the other way.
            get { return (ПраваНаПодключение)vi.Access.server2app(получитьНастройкуInt(ACCESS_READ, 1), Сервер.Версия); }
            set { изменитьНастройку(ACCESS_READ, vi.Access.app2server((int)(Права)value)); }
        }
        public int Уровень_доступа
        {
            get { return Сервер.Уровень_доступа; }
        }
        public IДоступ Права
        {
            get
            {
                return this.IODevices.Права;
            }
        }
        public IПолитикаБезопасностиОбъекта ПолитикаБезопасности
        {
            get { return ioDevices.ПолитикаБезопасности; }
        }
        public bool МожемПодключиться
        {
            get { return ОбъектСУровнемДоступаHelper.МожемПодключиться(this); }
        }
        public bool МожемНастраивать
        {
            // Configuring needs rights on both this group and the server.
            get { return ОбъектСУровнемДоступаHelper.МожемНастраивать(this) && this.Сервер.МожемНастраивать ; }
        }
        public bool МожемВоспроизводить
        {
            // Playback needs rights on both the owning IODevices and this group.
            get { return IODevices.МожемВоспроизводить && ОбъектСУровнемДоступаHelper.МожемВоспроизводить(this); }
        }
        public bool МожемУправлять
        {
            get { return ОбъектСУровнемДоступаHelper.МожемУправлять(this); }
        }

        ArrayList контакты = new ArrayList();
        public ГруппаКонтактов(IODevices ioDevices)
            : base(ioDevices, 0)
        {
            this.ioDevices = ioDevices;

            // Each instance adds a handler to the server event. Dispose must run to remove it.
            Сервер.ContactsChanged += hardware_ContactsChanged;
        }
        public void Dispose()
        {
            Сервер.ContactsChanged -= hardware_ContactsChanged;

            foreach (Контакт контакт in контакты)
                контакт.Dispose();
            контакты.Clear();
        }
        /// <summary>
        /// Old contacts are removed from the tree and disposed first. Then bit i of the mask
        /// creates contact i, for i from 0 to 3, with the server's current state and time. For
        /// example, mask 5 (binary 101) gives contacts 0 and 2. Bits above bit 3 are ignored.
        /// </summary>
        public void найтиКонтакты()
        {
            foreach (Контакт контакт in this)
            {
                контакт.убратьСебяИзДерева();
                контакт.Dispose();
            }
            контакты.Clear();
            UInt32 current = 1;
            UInt32 mask = МаскаКонтактов;
            for (int i = 0; i < MAX_CONTACTS; ++i)
            {
                if ((mask & current)!=0)
                {
                    Контакт контакт = Сервер.СистемныеОбъекты.ObjectsFactory.CreateComPortPin(this, i);
                    контакт.изменитьСостояние(Сервер.СостояниеКонтактов, Сервер.Now);
                    контакты.Add(контакт);
                }
                current <<= 1;
            }
        }
        public IКонтакт this[int index] 
        {
            get
            {
                // Out-of-range reads return null. The setter writes straight to the list with no
                // range check.
                if (!commonUtils.Utils.InRange(index, контакты))
                    return null;
                return (Контакт)контакты[index];
            }
            set
            {
                контакты[index] = value;
            }
        }

        #region ICollection Members
        public bool IsSynchronized
        {
            get
            {
                return контакты.IsSynchronized;
            }
        }
        public int Count
        {
            get
            {
                return контакты.Count;
            }
        }
        public void CopyTo(Array array, int index)
        {
            контакты.CopyTo(array, index);
        }
        public Object SyncRoot
        {
            get
            {
                return контакты.SyncRoot;
            }
        }
        #endregion

        #region IEnumerable Members
        public IEnumerator GetEnumerator()
        {
            return контакты.GetEnumerator();
        }
        #endregion

        [Безопасность_Подключение]
        void hardware_ContactsChanged(byte? state, DateTime time)
        {
            // Without connect rights, contact state changes are dropped and the contacts keep
            // their old state.
            if(!МожемПодключиться)
                return;
            foreach (Контакт контакт in контакты)
                контакт.изменитьСостояние(state, time);
        }

        #region IГруппаКонтактов Members

        public ПраваНаПросмотрАрхива Воспроизведение_Архива
        {
            get
            {
                return ioDevices.Воспроизведение_Архива;
            }
            set
            {
                ioDevices.Воспроизведение_Архива = value;
            }
        }

        #endregion
    }
}
