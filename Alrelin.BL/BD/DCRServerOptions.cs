/*
 * Stores server settings as named string entries through OptionsRequester and exposes them as
 * static properties and get/set pairs. The static constructor reads the bit-packed flag words and
 * two saved form rectangles once. The three time values are read lazily on first get and then
 * cached. Every setter writes straight back to storage, and several also pass the new value to
 * DBCarDispatcher so the running dispatcher follows the saved settings. A PopupAllow state kept
 * only in memory controls which popups may open, two events let interface code react to changes,
 * and the nested Client and SDK classes read and write further entries with no caching.
 */
using System;
using System.Drawing;

using Alrelin.AppFramework;
using Alrelin.BL.BD.Requests;
using Mirivio.Extentions.Configuration;
using Mirivio.Extentions.Configuration.Implimentation;

namespace Alrelin.BL.BD
{
    /// <summary>
    /// All members outside the nested types are static, so the class is used without an instance.
    /// </summary>
    public abstract class DCRServerOptions
    {
        #region Константы и поля

        #region Ключи импорта последних сохраненных опций
        /// <summary>
        /// опция последнего автоматического входа в программу
        /// </summary>
        private const string _loginEntryName = "auto_login";
        /// <summary>
        /// автовход на серверы домен
        /// </summary>
        private const string _dominationServersAutoConnectEntryName = "connect";
        /// <summary>
        /// первое окно запуска - нет записи - первый запуск или первый после установки
        /// </summary>
        private const string _firstStartEntryName = "serverUpFirstTime";
        /// <summary>
        /// опция пути расположения экранных форм
        /// </summary>
        private const string _folderScreensh = "screenFolder";
        /// <summary>
        /// опция пути расположения картинок с камер распознавания
        /// </summary>
        private const string _carImageFolder = "carImageFolder";
        /// <summary>
        /// сохранять кадры проезда или нет
        /// </summary>
        private const string _saveImg = "saveImg";
        /// <summary>
        /// Максимальный размер папки с кадрами
        /// </summary>
        private const string _maxImgFolderSize = "maxImgFolderSize";
        /// <summary>
        /// вторые флаги
        /// </summary>
        private const string _flags2EntryName = "serverFlags2";
        /// <summary>
        /// время паузы между проездами в секундах
        /// </summary>
        private const string _silensTimeEntryName = "silensTime";
        /// <summary>
        /// время задержки записи транзакции в секундах
        /// </summary>
        private const string _bufferizationTimeEntryName = "bufferizationTime";
        /// <summary>
        /// время показа изображения с номером автомобиля`
        /// </summary>
        private const string _ifaceShowCarNoTimeEntryName = "ifaceShowTime";
        /// <summary>
        /// размеры и положение окна ручной корректировки событий
        /// </summary>
        private const string _eventEditFormSizeEntryName = "eventForm";
        /// <summary>
        /// размеры и положение окна просмотра картинки
        /// </summary>
        private const string _imageFormSizeEntryName = "imageForm";
        /// <summary>
        /// последний бывший залогиненым пользователь
        /// </summary>
        private const string _lastUserEntryName = "lastUser";
        /// <summary>
        /// id последней проведенной новой транзы удалеения картинок
        /// </summary>
        private const string _lastDeleteImagesId = "largeIdWihoutImage";
        #endregion

        #region Дефолтные параметры
        /// <summary>
        /// Fallback values in seconds. The lazy getters cache one of these when GetInt throws for
        /// the stored entry.
        /// </summary>
        public const int DefaultSilensTimeSec = 5;
        public const int DefaultBufferizationTimeSec = 20;
        public const int DefaultIfaceCarNoShowTimeSec = 5;
        #endregion

        #region поля
        /// <summary>
        /// Sentinel that means "not loaded yet" for the three cached times. A getter that sees it
        /// reads storage again, so assigning -1 through a setter makes every later get read the
        /// saved entry again.
        /// </summary>
        private const int WrongTime = -1;

        private static int _buffTime = WrongTime;
        private static int _silensTime = WrongTime;

        private static int _ifaceShowCarNoTime = WrongTime;

        // разделитель для сериализации размера формы ручной корректировки
        private const char _sizeDelimiter = ';';
        /// <summary>
        /// Separates the login from the password in the auto-connect entry. Reading splits at the
        /// first occurrence only, so a password may contain this text but a login must not.
        /// </summary>
        private const string _c_stringDelimiter = "#_d#l#m#";

        /// <summary>
        /// конфигурация БД-библиотеки
        /// </summary>
        private static IDbConfig _config;

        /// <summary>
        /// размеры и положение окна ручной корректировки событий
        /// </summary>
        private static Rectangle _eventEditBounds;
        /// <summary>
        /// размеры и положение окна просмотра картинки
        /// </summary>
        private static Rectangle _imageFormBounds;
        /// <summary>
        /// индекс флага в _flags, блокирующего отображение формы пароля
        /// </summary>
        private const int indexHidePsw = 2;
        /// <summary>
        /// индекс флага в _flags, блокирующего стандартное закрытое программы
        /// </summary>
        private const int indexExitPsw = 3;

        /// <summary>
        /// флаги. храняться как байт, теоретически до 8 настроек
        /// </summary>
        private static byte flags;

        /// <summary>
        /// флаги 2
        /// </summary>
        private static int flags2;
        /// <summary>
        /// значения по умолчанию для флагов 2
        /// </summary>
        private const byte defFlag = 0;
        /// <summary>
        /// 105 is binary 1101001. By default NeedBufferization (bit 0) reads true, while
        /// NeedMemorazeUnkCars (bit 1) and IfaceShowCarNoAlways (bit 10) read false.
        /// </summary>
        private const int defFlag2 = 105;

        /// <summary>
        /// The "no user" marker. GetAutoEnterUserId and GetLastUser return the literal -1 for the
        /// same case.
        /// </summary>
        public const int WrongUserID = -1;
        #endregion

        #endregion

        #region Синглетонная сущность для разных мест программы

        /// <summary>
        /// Shared by AlertBlock and EventsMode. It is never persisted, so every start begins at
        /// All.
        /// </summary>
        private static PopupAllow _popupAllow = PopupAllow.All;
        /// <summary>
        /// Kept only in memory, so it is false after every start.
        /// </summary>
        private static bool _eventEditBlock = false;
        #endregion


        /// <summary>
        /// Runs once, before any static member is first used. Each block catches its own failure,
        /// so one bad entry falls back to its default without stopping the others.
        /// </summary>
        static DCRServerOptions()
        {
            _config = ConfigManager.Instance.Current;

            // загружаем последние измененные опции
            try
            {
                // The flag byte's entry name comes from configuration, while the other entries use
                // fixed names. A missing entry, or one outside byte range such as "300", leaves
                // all bits clear.
                string load = OptionsRequester.GetOption(_config.OptionFlagName);

                if (load == null)
                {
                    flags = 0;
                }
                else
                {
                    flags = byte.Parse(load);
                }
            }
            catch (Exception)
            {
                flags = 0;
            }

            try
            {
                // A missing or unparsable entry gives defFlag2.
                string load = OptionsRequester.GetOption(_flags2EntryName);

                if (load == null)
                {
                    flags2 = DCRServerOptions.defFlag2;
                }
                else
                {
                    flags2 = int.Parse(load);
                }
            }
            catch
            {
                flags2 = DCRServerOptions.defFlag2;
            }

            try
            {
                // The entry is stored as "x;y;width;height", so "10;20;800;600" becomes
                // Rectangle(10, 20, 800, 600). Throwing on null sends a missing entry into the
                // same catch as a short or non-numeric string, and both give Rectangle.Empty.
                string load = OptionsRequester.GetOption(_eventEditFormSizeEntryName);

                if (load == null) throw new Exception();

                string[] splitee = load.Split(_sizeDelimiter);

                _eventEditBounds = new Rectangle(
                    int.Parse(splitee[0]),
                    int.Parse(splitee[1]),
                    int.Parse(splitee[2]),
                    int.Parse(splitee[3]));
            }
            catch
            {
                _eventEditBounds = Rectangle.Empty;
            }

            try
            {
                // Uses the same format and the same Rectangle.Empty fallback as the event edit
                // bounds.
                string load = OptionsRequester.GetOption(_imageFormSizeEntryName);

                if (load == null) throw new Exception();

                string[] splitee = load.Split(_sizeDelimiter);

                _imageFormBounds = new Rectangle(
                    int.Parse(splitee[0]),
                    int.Parse(splitee[1]),
                    int.Parse(splitee[2]),
                    int.Parse(splitee[3]));
            }
            catch
            {
                _imageFormBounds = Rectangle.Empty;
            }

            // на всякий случай вызываем
            DBCarDispatcher.UpdateTimes();
        }

        public static string ScreenshotFolder
        {
            get
            {
                // A stored path is returned as is, even if empty. Only a missing entry falls back
                // to the user's Pictures folder, and then to Documents when the system reports no
                // Pictures folder.
                string path = OptionsRequester.GetOption(_folderScreensh);

                if (path != null) return path;

                path = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

                if (!string.IsNullOrEmpty(path)) return path;

                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            set
            {
                // A null assignment is ignored, so this setter cannot remove the entry. The
                // fallback folders apply only while nothing has been saved.
                if (value == null) return;

                OptionsRequester.AddOption(_folderScreensh, value);
            }
        }
        #region Для глобального запоминания логина/пароля

        /// <summary>
        /// получить идентификатор пользовталея для автоматического входа
        /// </summary>
        /// <returns>если нет - -1</returns>
        public static int GetAutoEnterUserId()
        {
            // пользователь, с которым последняя работа была остановлена
            string prekrat = OptionsRequester.GetOption(_lastUserEntryName);

            // если последнего выключения не было, получаем обычного пользователя для входа
            if (prekrat == null || int.Parse(prekrat) == -1)
            {
                // There is no pending last-user record (it is missing or -1), so this falls back
                // to the saved auto-login id, or to -1 when that is missing as well.
                string resoult = OptionsRequester.GetOption(_loginEntryName);

                if (resoult == null)
                {
                    return -1;
                }
                return int.Parse(resoult);
            }

            // если прерывания не было, удаляем запись, например, если будут ошибки в дальнейшей работе сервера
            SetLastUser(-1);

            // A pending last user takes priority over the auto-login entry and is used only once,
            // because the record was reset to -1 just above. For example, with lastUser "7" and
            // auto_login "3", the first call returns 7 and the next returns 3.
            return int.Parse(prekrat);
        }
        /// <summary>
        /// задать идентификатор пользователя для автоматического входа
        /// </summary>
        public static void SetAutoEnterUserId(int id)
        {
            // GetAutoEnterUserId reads this entry back only while no last-user record is pending.
            OptionsRequester.AddOption(_loginEntryName, id);
        }
        /// <summary>
        /// задать идентификатор пользователя, работа с которым останавливается сейчас
        /// </summary>
        public static void SetLastUser(int id)
        {
            // Passing -1 clears the pending record that GetAutoEnterUserId would otherwise return
            // first.
            OptionsRequester.AddOption(_lastUserEntryName, id);
        }
        /// <summary>
        /// получить идентификатор пользователя, с которым работа была остановлена
        /// </summary>
        /// <returns>-1, если нет</returns>
        public static int GetLastUser()
        {
            // Unlike GetAutoEnterUserId, this only reads the record and does not reset it.
            string prek = OptionsRequester.GetOption(_lastUserEntryName);

            if (prek == null)
            {
                return -1;
            }

            return int.Parse(prek);
        }

        #endregion
        /// <summary>
        /// показывать в трее или нет
        /// </summary>
        public static bool HideToTrey
        {
            get
            {
                // Uses bit 1 of the flag byte. Bits 2 and 3 are the indices named by indexHidePsw
                // and indexExitPsw.
                return FlagGet(flags, 1);
            }
            set
            {
                // Rewrites the whole byte to the configured entry, so the other bits are saved
                // with it.
                FlagSet(value, ref flags, 1, _config.OptionFlagName);
            }
        }

        #region МЕгапервый запуск!
        /// <summary>
        /// флаг первого запуска сервера только что установленного
        /// </summary>
        public static bool IsFirstTime
        {
            get
            {
                // Only the presence of the entry matters. Its content is never read.
                return OptionsRequester.GetOption(_firstStartEntryName) == null;
            }
            set
            {
                // true deletes the entry, so the next start counts as a first start again. false
                // writes a marker value.
                if (value)
                {
                    OptionsRequester.DeleteOption(_firstStartEntryName);
                }
                else
                {
                    OptionsRequester.AddOption(_firstStartEntryName, "no");
                }
            }
        }
        #endregion

        private static bool FlagGet(int word, int bitIndex)
        {
            // For example, bitIndex 1 gives mask 2, and word 5 (binary 101) has that bit clear, so
            // the result is false.
            int flag = 1 << bitIndex;

            return (word & flag) == flag;
        }
        private static void FlagSet(bool on, ref int word, int bitIndex, string entryName)
        {
            int flag = 1 << bitIndex;

            // Setting bit 1 of 5 gives 7, and clearing bit 1 of 7 gives 5. After every change the
            // whole word, not just the changed bit, is written to entryName.
            word = on ? word | flag : word & ~flag;

            OptionsRequester.AddOption(entryName, word);
        }
        private static bool FlagGet(byte word, int bitIndex)
        {
            // This is the byte overload for the first flag word. The mask is truncated to 8 bits,
            // so bitIndex must be 0..7 to address a real bit.
            byte flag = (byte)(1 << bitIndex);

            return (word & flag) == flag;
        }
        private static void FlagSet(bool on, ref byte word, int bitIndex, string entryName)
        {
            byte flag = (byte)(1 << bitIndex);

            // The casts are needed because | and & on bytes produce int in C#.
            word = on ? (byte)(word | flag) : (byte)(word & ~flag);

            OptionsRequester.AddOption(entryName, word);
        }

        #region флаги 2
        /// <summary>
        /// буферизиовать проезды перед оперативкой
        /// </summary>
        public static bool NeedBufferization
        {
            get
            {
                return FlagGet(flags2, 0);
            }
            set
            {
                // The flag is saved first. Then the dispatcher receives the current
                // BufferizationTime when enabling and 0 when disabling, and that read loads and
                // caches the time on first use.
                FlagSet(value, ref flags2, 0, _flags2EntryName);
                DBCarDispatcher.BufferizationTime = value ? BufferizationTime : 0;

            }
        }
        /// <summary>
        /// записывать события с неизвестными номерами в оперативку
        /// </summary>
        public static bool NeedMemorazeUnkCars
        {
            get
            {
                // Bit 1 of flags2, saved together with the rest of the word.
                return FlagGet(flags2, 1);
            }
            set
            {
                FlagSet(value, ref flags2, 1, _flags2EntryName);
            }
        }
        #endregion

        /// <summary>
        /// заблокировать открытие любых окон, пока заполняется предыдущее
        /// </summary>
        public static bool AlertBlock
        {
            get
            {
                // Reads true whenever popups are not fully allowed, which covers both None and
                // EventEdit.
                return _popupAllow != PopupAllow.All;
            }
            set
            {
                // true selects None and false restores All. Because both properties share
                // _popupAllow, this also changes what EventsMode reads.
                _popupAllow = value ? PopupAllow.None : PopupAllow.All;
            }
        }

        public static bool EventsMode
        {
            get
            {
                // Reads false only in the None state.
                return _popupAllow != PopupAllow.None;
            }
            set
            {
                // true selects EventEdit, in which AlertBlock also reads true. false selects All.
                _popupAllow = value ? PopupAllow.EventEdit : PopupAllow.All;
            }
        }
        /// <summary>
        /// на время ручной корректировки любых проездов блокирует пополнение оперативки любыми другими данными
        /// </summary>
        public static bool EventEditBlock
        {
            get
            {
                return _eventEditBlock;
            }
            set
            {
                // Kept only in memory and never persisted.
                _eventEditBlock = value;
            }
        }

        /// <summary>
        /// время непропускания повторных проездов
        /// </summary>
        public static int SilensTime
        {
            get
            {
                // On the first get the entry is read and cached. If GetInt throws, the 5-second
                // default is cached but not written back to storage.
                if (_silensTime == WrongTime)
                {
                    try
                    {
                        _silensTime = OptionsRequester.GetInt(_silensTimeEntryName);
                    }
                    catch
                    {
                        _silensTime = DefaultSilensTimeSec;
                    }
                }
                return _silensTime;
            }
            set
            {
                // The dispatcher, the cache and storage all receive the new value. Later gets
                // return the cached one.
                DBCarDispatcher.SilensTime = value;
                _silensTime = value;

                OptionsRequester.AddOption(_silensTimeEntryName, value);
            }
        }
        /// <summary>
        /// время непропускания проездов в буфере базы
        /// </summary>
        public static int BufferizationTime
        {
            get
            {
                if (_buffTime == WrongTime)
                {
                    try
                    {
                        _buffTime = OptionsRequester.GetInt(_bufferizationTimeEntryName);
                    }
                    catch
                    {
                        _buffTime = DefaultBufferizationTimeSec;
                    }
                }
                return _buffTime;
            }
            set
            {
                // While bufferization is off the dispatcher keeps 0, so a new time is only cached
                // and saved. NeedBufferization passes it on when bufferization is switched back
                // on.
                if (NeedBufferization)
                {
                    DBCarDispatcher.BufferizationTime = value;
                }
                _buffTime = value;

                OptionsRequester.AddOption(_bufferizationTimeEntryName, value);
            }
        }
        #region отображение на весь экран текущей машины
        public static int IfaceShowCarNoTime
        {
            get
            {
                if (_ifaceShowCarNoTime == WrongTime)
                {
                    try
                    {
                        // Uses the same lazy load, with DefaultIfaceCarNoShowTimeSec as the
                        // fallback. This time is not passed to DBCarDispatcher.
                        _ifaceShowCarNoTime = OptionsRequester.GetInt(_ifaceShowCarNoTimeEntryName);
                    }
                    catch
                    {
                        _ifaceShowCarNoTime = DefaultIfaceCarNoShowTimeSec;
                    }
                }
                return _ifaceShowCarNoTime;
            }
            set
            {
                _ifaceShowCarNoTime = value;

                OptionsRequester.AddOption(_ifaceShowCarNoTimeEntryName, value);

                // Raised after the value is cached and saved, so handlers that read the property
                // see the new value.
                if (IfaceOptionsChanged != null)
                {
                    IfaceOptionsChanged();
                }
            }
        }

        public static bool IfaceShowCarNoAlways
        {
            get
            {
                // Bit 10 of flags2, which the default word 105 leaves clear.
                return FlagGet(flags2, 10);
            }
            set
            {
                FlagSet(value, ref flags2, 10, _flags2EntryName);

                if (IfaceOptionsChanged != null)
                {
                    IfaceOptionsChanged();
                }
            }
        }
        #endregion

        /// <summary>
        /// Handlers get no arguments, so they learn what changed only by reading the properties
        /// again.
        /// </summary>
        public delegate void OptionsChangedHandler();

        /// <summary>
        /// событие изменения любых настроек
        /// </summary>
        public static event OptionsChangedHandler OptionsChanged;
        /// <summary>
        /// событие изменения тех опций, которые отображаются пользователю
        /// </summary>
        public static event OptionsChangedHandler IfaceOptionsChanged;

        /// <summary>
        /// OptionsChanged is raised only here. The setters do not raise it, so callers must invoke
        /// this after making changes.
        /// </summary>
        public static void RaiseEvent()
        {
            if (OptionsChanged != null)
            {
                OptionsChanged();
            }
        }

        public static Alrelin.AppFramework.User AutoConnectingUser
        {
            get
            {
                // Login and password are stored in one entry around the delimiter. For example,
                // "op#_d#l#m#pw" gives login "op" and password "pw".
                string load = OptionsRequester.GetOption(_dominationServersAutoConnectEntryName);

                if (load == null)
                {
                    // A missing entry returns a User with null login and password rather than
                    // null.
                    return new Alrelin.AppFramework.User(null, null);
                }

                int idx = load.IndexOf(_c_stringDelimiter);

                string login = load.Substring(0, idx);
                string psw = load.Substring(idx + _c_stringDelimiter.Length);

                return new Alrelin.AppFramework.User(login, psw);
            }
            set
            {
                // string.Format writes a null name or password as an empty part.
                string save = string.Format("{0}{1}{2}", value.name, _c_stringDelimiter, value.password);

                OptionsRequester.AddOption(_dominationServersAutoConnectEntryName, save);
            }
        }

        /// <summary>
        /// id последней транзы (новой), у которой обработали все события установки ключа аудитподавления
        /// </summary>
        public static ulong LargestIdWithoutImage
        {
            get
            {
                // A missing or unparsable entry reads as 0, and the parse failure is swallowed.
                ulong value = 0;

                string setting = OptionsRequester.GetOption(_lastDeleteImagesId);
                if (setting == null) return value;
                try
                {
                    value = ulong.Parse(setting);
                }
                catch { }

                return value;
            }
            set
            {
                OptionsRequester.AddOption(_lastDeleteImagesId, value);
            }
        }

        /// <summary>
        /// опции клиента
        /// </summary>
        public class Client
        {
            private const string _clientRgistryGroup = "_clientRgistryGroup";
            public const int NoneIndex = -1;

            public static int GetGroupIdClientRegistry()
            {
                // Returns NoneIndex (-1) when the entry is missing or is not an int.
                int value = NoneIndex;

                string setting = OptionsRequester.GetOption(_clientRgistryGroup);
                if (setting == null) return value;
                try
                {
                    value = int.Parse(setting);
                }
                catch { }

                return value;
            }

            public static void SetGroupIdClientRegistry(long index)
            {
                // This accepts a long, but the getter parses an int, so a value outside int range
                // reads back as NoneIndex.
                OptionsRequester.AddOption(_clientRgistryGroup, index);
            }
        }

        /// <summary>
        /// опции TCP-подключения SDK
        /// </summary>
        public class SDK
        {
            private const string optionSdkEnableStr = "sdkTCP_Enable";
            private const string optionSdkIPStr = "sdkTCP_IpAddr";
            private const string optionSdkPortStr = "sdkTCP_Port";
            private const string optionSdkPasswordStr = "sdkTCP_Psw";

            public static bool GetEnable()
            {
                // Only the exact text "1" means enabled. A missing entry or any other text reads
                // false.
                return OptionsRequester.GetOption(optionSdkEnableStr) == "1";
            }

            public static void SetEnable(bool enable)
            {
                string save = enable ? "1" : "0";

                OptionsRequester.AddOption(optionSdkEnableStr, save);
            }

            public static string GetIP()
            {
                // Returned as stored, with no default and no check.
                return OptionsRequester.GetOption(optionSdkIPStr);
            }

            public static void SetIP(string ip)
            {
                OptionsRequester.AddOption(optionSdkIPStr, ip);
            }

            public static string GetPassword()
            {
                return OptionsRequester.GetOption(optionSdkPasswordStr);
            }

            public static void SetPassword(string psw)
            {
                OptionsRequester.AddOption(optionSdkPasswordStr, psw);
            }

            public static ushort GetPort()
            {
                // A missing entry gives 0. So does non-numeric or out-of-range text such as
                // "70000", because ushort.Parse throws inside the try.
                string setting = OptionsRequester.GetOption(optionSdkPortStr);
                if (setting == null) return 0;
                try
                {
                    return ushort.Parse(setting);
                }
                catch
                {
                    return 0;
                }
            }

            public static void SetPort(ushort port)
            {
                OptionsRequester.AddOption(optionSdkPortStr, port);
            }
        }

        /// <summary>
        /// Held only in _popupAllow. AlertBlock sets None, EventsMode sets EventEdit, and either
        /// setter given false sets All.
        /// </summary>
        public enum PopupAllow
        {
            None = 0,
            EventEdit = 1,
            All = 2
        }
    }
}
