/*
 * Static helpers used across the client: application data folder paths, exception throwers that
 * act only in debug builds, small conversions of dates, time spans, bit arrays, strings and
 * rectangles, and JSON shortcuts over Json.NET. The central part resolves a source marker to a
 * live object. найтиОбъектПоМаркеру picks a storage or a server from the two managers, then hands
 * the server to FindObject. FindObject walks into the server's devices, journal, I/O controllers
 * or IP camera pins by the marker's type, number and address. Two recursive methods clear or
 * assign local event lists over a device and every nested device it enumerates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using ВидеоКлиент.Imp.Hardware;
using ВидеоКлиент.Imp.События;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using Domination;
using Domination.Net;
using Domination.VideoOutput;
using commonUtils;
using vi;
using Newtonsoft.Json;
using Cells;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Вспомогательные методы
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Общий каталог для хранения данных приложению, например, конфигурации
        /// </summary>
        public static string CommonAppDataPath
        {
            // Shared folder for all users, built as
            // CommonApplicationData\TorlarexTitle\DominationTitle; the nested Path.Combine keeps
            // both parts as subfolders.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    Path.Combine(StringConsts.TorlarexTitle, StringConsts.DominationTitle)); }
        }

        /// <summary>
        /// Путь к общим данным приложения текущего пользователя приложения
        /// </summary>
        public static string AppDataPath
        {
            // Per-user counterpart of CommonAppDataPath: the same two nested subfolders, placed
            // under the current user's roaming application data folder.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    Path.Combine(StringConsts.TorlarexTitle, StringConsts.DominationTitle)); }
        }

        /// <summary>
        /// Позволяет определить, является ли значение DateTime экстремальным значением 
        /// (т.е. DateTime.MinValue или DateTime.MaxValue)
        /// </summary>
        /// <param name="value">Значение</param>
        /// <returns>true, если value равно экстремумам</returns>
        public static bool IsExtremumValue(this DateTime value)
        {
            // Only the date part is compared, so any time on the first or last representable day
            // counts as an extremum; DateTime.MinValue.AddHours(5) also returns true.
            return value.Date == DateTime.MinValue.Date || value.Date == DateTime.MaxValue.Date;
        }

        /// <summary>
        /// With Conditional("DEBUG"), calls to this method are removed from builds without the
        /// DEBUG symbol; its body is empty in either case.
        /// </summary>
        [Conditional("DEBUG")]
        public static void throw_NeverReachHere()
        {
        }

        /// <summary>
        /// Генерирует исключение с заданным текстом в Debug
        /// </summary>
        [Conditional("DEBUG")]
        public static void throwException(Exception ex)
        {
            // Like the string overload, this throws only in builds with DEBUG defined; elsewhere
            // the whole call disappears, including the evaluation of its argument.
            throw ex;
        }

        /// <summary>
        /// Генерирует исключение с заданным сообщением в Debug
        /// </summary>
        [Conditional("DEBUG")]
        public static void throwException(string message)
        {
            throw new Exception("Ошибка: " + message);
        }

        /// <summary>
        /// Возвращает строковое представление времени в формете TimeSpan без дней
        /// </summary>
        /// <param name="value">TimeSpan</param>
        /// <returns>Строковое представление без дней</returns>
        public static string TimeSpan_ToStringWithoutDay(TimeSpan value)
        {
            // Days are dropped and the fields are not zero-padded: a span of 1 day, 2 h, 5 min and
            // 3 s gives "2:5:3".
            return value.Hours + ":" + value.Minutes + ":" + value.Seconds;
        }


        /// <summary>
        /// Конвертирует массив бит BitArray в integer
        /// </summary>
        public static int BitArrayToInt32(BitArray array)
        {
            int retVal = 0;
            // Bit i of the array becomes bit i of the result, least significant first, and
            // anything past 32 bits is ignored: [true, false, true] gives 1 + 4 = 5. A set bit 31
            // makes the result negative.
            for (int i = 0; i < Math.Min(array.Length, 32); ++i)
            {
                if (array[i])
                {
                    // << binds tighter than |, so this ORs in the single bit with value 2^i.
                    retVal = retVal | 1 << i;
                }
            }

            return retVal;
        }

        /// <summary>
        /// ArrayList с нулевым размером - синглетон, его можно использовать всем, в т.ч. как
        /// свойство, чтобы возвращать там пустой список.
        /// </summary>
        public static readonly ArrayList ArrayList_Empty = new ArrayList();

        /// <summary>
        /// Заменяет фигурные скобки '{' и '}' на круглые '(' и ')'
        /// </summary>
        /// <param name="value">Исходная строка</param>
        /// <returns>Строка с заменёнными скобками</returns>
        public static string prepareToFormat(string value)
        {
            // Every brace is swapped, so "Camera {1}" becomes "Camera (1)" and the text can sit
            // inside a composite format string without forming a placeholder.
            return value.Replace('{', '(').Replace('}', ')');
        }

        /// <summary>
        /// По маркеру объекта находит объект.
        /// </summary>
        /// <param name="диспетчер">Диспетчер серверов</param>
        /// <param name="маркерИсточника">Маркер, по которому найти объект</param>
        /// <param name="translateHostFromRegToConnect">Транслировать структуры конфига (Регистрационный хост сервера => Подключаемый хост доступен после коннекта)</param>
        /// <param name="диспетчерХранилищ"></param> Диспетчер хранилищ
        /// <returns>IОбъектСМаркером, найденный объект</returns>
        public static IОбъектСМаркером найтиОбъектПоМаркеру(
            IServersManager диспетчерСерверов, ДиспетчерХранилищ диспетчерХранилищ,
            МаркерИсточника маркерИсточника, bool translateHostFromRegToConnect = false)
        {
            // A null or empty marker returns null before either manager is touched.
            if (маркерИсточника == null || маркерИсточника.IsEmpty())
            {
                return null;
            }

            // The host is tried as both a file system source and a network address; whichever cast
            // does not match yields null.
            var fileSystemSource = маркерИсточника.Host as FileSystemSource;
            var netAddress = маркерИсточника.Host as NetAddress;
            // Storage markers are resolved only through the storage manager, and no server lookup
            // is attempted for them.
            if (маркерИсточника.Тип == ТипИсточникаEnum.Хранилище)
            {
                if (диспетчерХранилищ == null && fileSystemSource != null)
                {
                    return null;
                }

                return диспетчерХранилищ.Найти(fileSystemSource);
            }

            // Every other marker type needs a network host, so a marker whose host is not a
            // NetAddress resolves to nothing.
            if (netAddress == null)
            {
                return null;
            }

            // On request, an IP registration host from the configuration is replaced by the host
            // the server is reached through after connecting, so the connected-server lookup can
            // match it; other address kinds are used as they are.
            if (translateHostFromRegToConnect && netAddress is IPAddress)
            {
                netAddress = диспетчерСерверов.HostRegToHostConnect((IPAddress)netAddress);
            }

            // Only connected servers are searched first. If neither a connected server nor a
            // storage matches, the method falls back to servers in unconnected, found or
            // connecting state and returns that server entry itself, not a device inside it.
            var server = (IСервер)диспетчерСерверов.Find(netAddress, СостоянияСерверов.Подключённый);
            
            // When no connected server matches, a storage with the same file system source stands
            // in for the server before the fallback.
            if (диспетчерХранилищ != null && server == null && fileSystemSource != null)
            {
                server = диспетчерХранилищ.Найти(fileSystemSource);
            }

            // так же ищем в хранилещах
            return server == null ? // возможно источник неподключенного сервера
                (IОбъектСМаркером)диспетчерСерверов.Find(netAddress, СостоянияСерверов.Неподключённый | СостоянияСерверов.Найденный | СостоянияСерверов.Подключаемый) :
                маркерИсточника.FindObject(server);
        }

        /// <summary>
        /// Resolves the marker to an object inside the given server. For journal, I/O, controller
        /// and pin markers, a missing sub-object makes the method return the server itself instead
        /// of null; for IP pin markers it returns the camera.
        /// </summary>
        public static IОбъектСМаркером FindObject(this МаркерИсточника маркерИсточника, IСервер сервер)
        {
            // A null marker gives null even though a server was passed.
            if (маркерИсточника == null)
                return null;

            if (маркерИсточника.Тип == ТипИсточникаEnum.Сервер)
                return сервер;

            // This fallback is what every case that breaks out of the switch returns.
            IОбъектСМаркером retVal = сервер;

            switch (маркерИсточника.Тип)
            {
                case ТипИсточникаEnum.Видеоускройство:
                    // Device markers index the server's collections directly by Номер, and the
                    // indexer's result is returned without the server fallback.
                    return сервер.Видеоустройства[маркерИсточника.Номер];
                case ТипИсточникаEnum.Аудиоустройство:
                    return сервер.Аудиоустройства[маркерИсточника.Номер];
                case ТипИсточникаEnum.Журнал:
                    if (сервер.Журнал != null)
                        return сервер.Журнал;
                    break;
                case ТипИсточникаEnum.GPIO:
                    if (сервер.IODevices != null)
                        return сервер.IODevices;
                    break;
                case ТипИсточникаEnum.Вывод:
                    if (сервер.IODevices != null)
                    using (TimedLock.Lock(сервер.IODevices.SyncRoot))
                    {
                        // The contact is looked up under a timed lock on the I/O object's
                        // SyncRoot, and only if bit Номер is set in the contact mask; Номер 3
                        // tests 1 << 3 = 8.
                        if (((1 << маркерИсточника.Номер) & сервер.IODevices.Контакты.МаскаКонтактов) != 0)
                        {
                            return сервер.IODevices.Контакты[маркерИсточника.Номер];
                        }
                    }
                    break;
                case ТипИсточникаEnum.ВключениеОборудования:
                case ТипИсточникаEnum.ВыключениеОборудования:
                    if (сервер.IODevices != null)
                    {
                        // Power-on and power-off markers both resolve to the controller at index
                        // Номер; a null entry leaves the server fallback.
                        var Контроллёр = сервер.IODevices.Контроллёры[маркерИсточника.Номер];
                        if (Контроллёр != null)
                        {
                            return Контроллёр;
                        }
                    }
                    break;
                case ТипИсточникаEnum.ВходАдама:
                case ТипИсточникаEnum.ВыходАдама:
                    if (сервер.IODevices != null)
                    {
                        // These markers must be extended markers: Адрес selects the controller,
                        // which must implement IАдам, and Номер selects the input or output pin.
                        var сервера_Адам = сервер.IODevices.Контроллёры[((РасширенныйМаркерИсточника)маркерИсточника).Адрес] as IАдам;
                        if (сервера_Адам != null)
                        {
                            if (маркерИсточника.Тип == ТипИсточникаEnum.ВходАдама)
                                return сервера_Адам.InPins[маркерИсточника.Номер];
                            return сервера_Адам.OutPins[маркерИсточника.Номер];
                        }
                    }
                    break;
                case ТипИсточникаEnum.ТочкаЗерконоИВэрс:
                    // The null-conditional yields null when the server has no I/O object, and a
                    // controller that is not IВэрс also gives null; either case falls back to the
                    // server.
                    var serverЗацВэрс = сервер.IODevices?.Контроллёры[((РасширенныйМаркерИсточника)маркерИсточника).Адрес] as IВэрс;
                    if (serverЗацВэрс != null)
                    {
                        return serverЗацВэрс[маркерИсточника.Номер];
                    }
                    break;
                case ТипИсточникаEnum.ВходIP:
                case ТипИсточникаEnum.ВыходIP:

                    // For IP pin markers, Адрес picks the video device, which must be an
                    // IIPКамера, and Номер picks the GPIO pin.
                    var расширенныйМаркерИсточника = (РасширенныйМаркерИсточника)маркерИсточника;
                    var IP = сервер.Видеоустройства[расширенныйМаркерИсточника.Адрес] as IIPКамера;
                    if (IP != null)
                    {
                        // From here on the fallback is the camera, so a pin number rejected by
                        // IsValidIndexOf returns the camera rather than the server.
                        retVal = IP;
                        if (маркерИсточника.Тип == ТипИсточникаEnum.ВходIP)
                        {
                            if (commonUtils.Utils.IsValidIndexOf(расширенныйМаркерИсточника.Номер, IP.GPIO.InPins))
                                return IP.GPIO.InPins[расширенныйМаркерИсточника.Номер];
                        }
                        else
                        {
                            if (commonUtils.Utils.IsValidIndexOf(расширенныйМаркерИсточника.Номер, IP.GPIO.OutPins))
                                return IP.GPIO.OutPins[расширенныйМаркерИсточника.Номер];
                        }
                    }
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Методы расширения для упрощения работы с Newthonsoft.
        /// </summary>
        public static string SerializeObjectToJSON<T>(this T toSerialize)
        {
            // Serializes with Json.NET's default settings.
            return JsonConvert.SerializeObject(toSerialize);
        }

        public static T Deserialize<T>(this string serializedData)
        {
            // Uses the same default settings as SerializeObjectToJSON, so text produced there
            // round-trips for types Json.NET handles without custom settings.
            return JsonConvert.DeserializeObject<T>(serializedData);
        }

        /// <summary>
        /// Очистить устройству список локальных событий. Если объект имеет вложенные устройства, то и у них тоже очищаем.
        /// </summary>
        /// <param name="объект">Устройство</param>
        public static void очистититьУстройствамЛокальныеСобытия(IИсточникСигнала объект)
        {
            // The assertion is checked only in debug builds; in other builds a null object fails
            // both type tests and the method simply returns.
            Debug.Assert(объект != null);

            var оСоповещением = объект as IОбъектСОповещением;
            if (оСоповещением != null)
            {
                оСоповещением.очиститьСписокЛокСобытий();
            }

            // Containers are walked recursively. The foreach casts each element to
            // IИсточникSигнала, so an element of another type throws InvalidCastException.
            if (объект is IEnumerable)
            {
                foreach (IИсточникСигнала устройство in ((IEnumerable)объект))
                {
                    очистититьУстройствамЛокальныеСобытия(устройство);
                }
            }
        }

        public static void выставитьУстройствамЛокальныеСобытия(IИсточникСигнала объект, ICollection списокЛокСобытий)
        {
            // A null list returns at once and leaves the current events untouched, whereas an
            // empty list clears them.
            if (списокЛокСобытий == null)
                return;

            var оСоповещением = объект as IОбъектСОповещением;

            if (оСоповещением != null)
            {
                оСоповещением.очиститьСписокЛокСобытий();

                foreach (LocalEvent локСобытие in списокЛокСобытий)
                {
                    // After the old list is cleared, only events that вызываетсяИсточником accepts
                    // for this object are added back.
                    if (локСобытие.вызываетсяИсточником(оСоповещением))
                    {
                        оСоповещением.добавитьЛокСобытие(локСобытие);
                    }
                }
            }

            if (объект is IEnumerable)
            {
                var enumerable = (IEnumerable) объект;
                foreach (var устройство in enumerable)
                {
                    // Nested devices receive the same full list and filter it for themselves.
                    выставитьУстройствамЛокальныеСобытия((IИсточникСигнала)устройство, списокЛокСобытий);
                }
            }
        }

        public static IVideoCell найтиСоответствующуюЯчейку(IИсточникВидеоСигнала камера, VideoPanelsManager videoPanelsManager)
        {
            // Returns the first cell whose Tag equals the camera by == on Tag, or null; a null
            // camera returns null without reading the cells.
            return камера == null ? null : videoPanelsManager.Cells.FirstOrDefault(cell => cell.Tag == камера);
        }

        internal static string вычленитьЧисло(string s)
        {
            string retVal = String.Empty;

            // Keeps only the characters Char.IsDigit accepts, in their original order: "cam12-b3"
            // gives "123", and a string with no digits gives an empty string.
            foreach (char ch in s)
                if (Char.IsDigit(ch)) retVal += ch;

            return retVal;
        }

        public static Rectangle ValidRectangle_FromLTRB(int x1, int y1, int x2, int y2)
        {
            var min_x = Math.Min(x1, x2);
            var max_x = Math.Max(x1, x2);

            var min_y = Math.Min(y1, y2);
            var max_y = Math.Max(y1, y2);

            // The corners may come in either order: (10, 20, 4, 5) gives X 4, Y 5, width 6 and
            // height 15.
            return new Rectangle(min_x, min_y, max_x - min_x, max_y - min_y);
        }

        public static bool КамераВключёнаИДостаточноПрав(this IВидеовход камера)
        {
            // Both conditions must hold: the client is allowed to connect to the camera, and the
            // camera is switched on.
            return камера.МожемПодключиться && камера.Состояние == ВклВыклType.Вкл;
        }
    }
}
