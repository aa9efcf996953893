/*
 * Builds property-grid views for video inputs and their settings, working from one camera or a
 * multi-selection. The main converter fetches the base descriptors, derives visibility and
 * read-only flags from the server version, debug monitor mode, PTZ setup, audio devices and camera
 * type, then copies only the allowed descriptors into a new collection. Other converters show a
 * restart note instead of the on/off state, format a TimeSpan as hours and minutes and convert
 * dates to day and second indexes, narrow the audio codec list by camera model, hide the audio
 * decoder for non-AXIS audio, and lock archive viewing rights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyMenu;
using System.Globalization;
using System.ComponentModel;
using ВидеоКлиент.Imp;
using vi;
using ВидеоКлиент.Логика;
using PTZ;

namespace ВидеоКлиент.utils.Convertors
{
    public class ВидеовходConverter : СложныйОбъектConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] attributes)
        {
            // The context is replaced before both the base call and the GetService lookup below,
            // so both of them see the replaced context rather than the one the grid passed in.
            context = ОбъектСоСлужбами.СОбъектом(context, value);
            PropertyDescriptorCollection pdc = base.GetProperties(context, value, attributes);
            ProtocolType protocol = ProtocolType._UNDEFINE;
            НастройкиОбщие настройкиОбщие = (НастройкиОбщие)context.GetService(typeof(НастройкиОбщие));

            // These defaults stand when the instance is neither a Видеовход nor a collection. For
            // a collection, flags later combined with &= start true and flags combined with |=
            // start false, so a single camera that fails a test turns off an &= flag.
            bool этоSmartNVR = false;
            bool нетPTZУправлениеИзПриложения = false;
            bool ShowCommand = false;
            bool этоВыбранТипКамерыБезTILini = false;
            bool этоВыбранТипКамеры_IP = false;
            bool этоВыбранТипКамерыБезPTZ = false;
            bool этоВыбранТипКамеры_Common = false;
            bool ptzПротоколРедактируемый = true;
            bool этоВыбранТипКамерыРНЕТБезPTZ = false;
            bool сохранятьТекущуюСтатистику = false;
            bool downloadCamera = false;
            bool показыватьОповещение = true;
            РежимОтладочногоМонитораEnum режимОтладочногоМонитораEnum = РежимОтладочногоМонитораEnum.Выкл;
            bool показыватьПолныйКадр = false;
            bool показыватьНастройкиИзображения = true;
            bool показыватьРежимПолучения = true;
            bool показыватьНастройкиДекодера = false;
            bool естьВключенныйЗвук = false;
            bool картинкаРегулируется = false;
            bool показыватьВыводы = false;
            bool показыватьПоложениеТитров = true;
            bool показыватьPrivacyZone = true;
            bool показыватьCamSourceType = true;
            bool этоАналоговыйВход = true;
            bool этоIPВход = true;
            bool ожидаетсяПерезапуск = false;
            bool камераВыключена = true;
            bool включениеРазрешено = true;

            //
            // А так же скрываем некоторые свойства
            //
            if (context.Instance is Видеовход)
            {
                Видеовход камера = (Видеовход)context.Instance;
                ВерсияСервера версия = камера.Сервер.Версия;
                показыватьПоложениеТитров = !настройкиОбщие.ИспользоватьТитрыДляYUV(камера);
                этоSmartNVR = камера.Сервер.РежимNVR;

                // A nonzero PTZBaudrate on the server enables PTZ commands. The next flag is true
                // only when that holds and the camera is not an IP camera with PTZ_Enabled. When
                // it is false, the protocol, address, parameters and menu properties are dropped.
                bool ptzCommandsEnable = камера.Сервер.PTZBaudrate != 0;
                bool ехоptz = камера is Imp.IPКамера && ((Imp.IPКамера)камера).PTZ_Enabled;

                нетPTZУправлениеИзПриложения = ptzCommandsEnable && !ехоptz;

                Настройки настройки = камера.Сервер.СистемныеОбъекты.настройки;
                ShowCommand = камера.IsPTZ && (настройки.ПоказыватьКомандыОТК || камера.Сервер.СистемныеОбъекты.настройки.ПоказыватьКомандыОтладки);
                protocol = камера.PTZ_Протокол;
                // These PTZ flags build on each other. БезTILini requires an undefined protocol
                // and no IP PTZ. Common adds binding to a cell and a non-empty
                // УправляемаяPTZКамера. The IP flag additionally requires
                // ИспользоватьУправляемуюPTZКамеру; its single & gives the same result as && here.
                этоВыбранТипКамерыБезTILini = protocol == ProtocolType._UNDEFINE && !ехоptz;
                этоВыбранТипКамеры_Common = этоВыбранТипКамерыБезTILini && камера.камераПривязанаКЯчейке() && !камера.УправляемаяPTZКамера.IsEmpty();
                этоВыбранТипКамерыБезPTZ = камера.ИспользоватьУправляемуюPTZКамеру || !этоВыбранТипКамеры_Common;
                этоВыбранТипКамеры_IP = камера.ИспользоватьУправляемуюPTZКамеру & этоВыбранТипКамерыБезTILini && !камера.УправляемаяPTZКамера.IsEmpty() && камера.камераПривязанаКЯчейке();
                // Casting to object makes the null test a reference comparison, bypassing any ==
                // overload on the PTZ type. The menu command is queried only when PTZ is not null.
                этоВыбранТипКамерыРНЕТБезPTZ = нетPTZУправлениеИзПриложения && камера.камераПривязанаКЯчейке() && (((object)камера.PTZ) != null) && (камера.PTZ.command_menu(PTZProtocolMenuCommands.Menu) != null);

                сохранятьТекущуюСтатистику = камера.камераПривязанаКЯчейке();
                // Capture statistics are shown only for servers whose ProtocolVersion is exactly
                // 1.
                downloadCamera = версия.ProtocolVersion == 1;
                показыватьНастройкиИзображения = !версия.этоNVR;
                показыватьОповещение = !версия.этоNVR && этоНеIPКамераИлиЭтоIPСДетектором(камера);
                показыватьРежимПолучения = !камера.IsPRO25 && !камера.IsHLorD7 && !этоSmartNVR;
                режимОтладочногоМонитораEnum = камера.Сервер.РежимОтладочногоМонитора;
                показыватьПолныйКадр = (камера.IsH264 || камера.IsHLorD7 || камера.IsD7MJPEG) && !(камера is Imp.IPКамера);
                показыватьНастройкиДекодера = !версия.этоNVR && !(камера is Imp.IPКамера);
                естьВключенныйЗвук = проверитьСостояниеЗвуков(камера.Сервер.Аудиоустройства);
                показыватьВыводы = камера.камераПривязанаКЯчейке();
                картинкаРегулируется = !камера.ПолучатьКартинкуНеРегулируется;
                ptzПротоколРедактируемый = камера.УправляемаяPTZКамера.IsEmpty() || !камера.ИспользоватьУправляемуюPTZКамеру || !этоВыбранТипКамерыБезTILini;
                показыватьPrivacyZone = версия.ПоддерживаемPrivacyZone && версия.IsDahua && !(камера is Imp.IPКамера);
                ожидаетсяПерезапуск = !камера.ВключениеРазрешено;
                показыватьCamSourceType = камера.IsPhantom;
                этоАналоговыйВход = камера.CamSourceType == CamSourceType.Аналоговый;
                этоIPВход = камера.CamSourceType == CamSourceType.IP_камера;
                камераВыключена = камера.Состояние == ВклВыклType.Выкл;
                включениеРазрешено = камера.ВключениеРазрешено;
            }
            else if (context.Instance is System.Collections.ICollection)
            {
                // This first loop reads only the first camera, because of the break, and takes
                // from it the values that come from a single camera. The second loop then combines
                // the per-camera flags across every selected camera.
                foreach (Видеовход камера in (System.Collections.ICollection)context.Instance)
                {
                    ВерсияСервера версия = камера.Сервер.Версия;
                    показыватьПоложениеТитров |= !настройкиОбщие.ИспользоватьТитрыДляYUV(камера);
                    этоSmartNVR |= камера.Сервер.РежимNVR;
                    показыватьОповещение = !версия.этоNVR;
                    показыватьНастройкиИзображения = !версия.этоNVR;
                    показыватьРежимПолучения = !камера.IsPRO25 && !камера.IsHLorD7 && !этоSmartNVR;
                    режимОтладочногоМонитораEnum = камера.Сервер.РежимОтладочногоМонитора;
                    показыватьПолныйКадр = (камера.IsH264 || камера.IsHLorD7 || камера.IsD7MJPEG) && !(камера is Imp.IPКамера);
                    показыватьНастройкиДекодера = !версия.этоNVR;
                    естьВключенныйЗвук = проверитьСостояниеЗвуков(камера.Сервер.Аудиоустройства);
                    break;
                }
                // In this branch the PTZ flags keep their false defaults, so every "Поворотное
                // устройство" descriptor is dropped. The four named fields fail the check that
                // requires нетPTZУправлениеИзПриложения, the named special cases fail their flags,
                // and the rest fail the undefined-protocol rule.
                foreach (Видеовход камера in (System.Collections.ICollection)context.Instance)
                {
                    ВерсияСервера версия = камера.Сервер.Версия;
                    показыватьОповещение &= этоНеIPКамераИлиЭтоIPСДетектором(камера);
                    показыватьНастройкиДекодера &= !(камера is Imp.IPКамера);
                    показыватьНастройкиИзображения &= !(камера is Imp.IPКамера);
                    показыватьВыводы |= камера.камераПривязанаКЯчейке();
                    картинкаРегулируется |= !камера.ПолучатьКартинкуНеРегулируется;
                    // Here этоВыбранТипКамерыБезTILini is still false, so its negation makes the
                    // whole expression true for each camera, and ptzПротоколРедактируемый stays
                    // true.
                    ptzПротоколРедактируемый &= камера.УправляемаяPTZКамера.IsEmpty() || !камера.ИспользоватьУправляемуюPTZКамеру || !этоВыбранТипКамерыБезTILini;
                    показыватьPrivacyZone &= версия.ПоддерживаемPrivacyZone && версия.IsDahua && !(камера is Imp.IPКамера);
                    ожидаетсяПерезапуск |= !камера.ВключениеРазрешено;
                    показыватьCamSourceType &= камера.IsPhantom;
                    этоАналоговыйВход &= камера.CamSourceType == CamSourceType.Аналоговый;
                    этоIPВход &= камера.CamSourceType == CamSourceType.IP_камера;
                    камераВыключена &= камера.Состояние == ВклВыклType.Выкл;
                    включениеРазрешено &= камера.ВключениеРазрешено;
                }
            }

            // The debug monitor mode narrows the flags further. Full frame is offered only in the
            // Реальный mode, and image settings are hidden in the Архивный mode.
            показыватьПолныйКадр &= (режимОтладочногоМонитораEnum == РежимОтладочногоМонитораEnum.Реальный);
            показыватьНастройкиИзображения &= !(режимОтладочногоМонитораEnum == РежимОтладочногоМонитораEnum.Архивный);

            // In Smart NVR mode, alerts and the managed-PTZ camera choices are hidden whatever the
            // earlier checks decided.
            if (этоSmartNVR)
            {
                показыватьОповещение = false;
                этоВыбранТипКамерыБезTILini = false;
                этоВыбранТипКамеры_Common = false;
                этоВыбранТипКамеры_IP = false;
            }

            // Only the descriptors that pass the filters are copied into this new collection;
            // anything that reaches a continue is left out.
            PropertyDescriptorCollection res = new PropertyDescriptorCollection(null);

            // Each descriptor from the base call is cast to MyPropertyDescriptor, so the base must
            // return only that type; any other descriptor would throw here.
            foreach (MyPropertyDescriptor descriptor in pdc)
            {
                //если камера находится в режиме отладочного монитора, то настраивать можно лишь некоторые параметры
                //если не запущен режим отладки, то найстраивать можно все параметры
                if (режимОтладочногоМонитораEnum != РежимОтладочногоМонитораEnum.Выкл)
                {
                    // In debug monitor mode this whitelist is the only filter. The name and state
                    // are always kept, and full frame and image settings are kept only if their
                    // flags survived the debug-mode narrowing above.
                    if ((descriptor.Name == "Название") || (descriptor.Name == "Состояние") ||
                        (показыватьПолныйКадр && descriptor.Name == "ZoomHeightIsFullFrame") ||
                        (показыватьНастройкиИзображения && descriptor.Name == "НастройкиИзображения"))
                        res.Add(descriptor);
                }
                else
                {
                    if (!показыватьВыводы && descriptor.Category == "Вывод")
                        continue;

                    if (!показыватьНастройкиДекодера && descriptor.Name == "НастройкиДекодера")
                        continue;

                    if (!показыватьНастройкиИзображения && descriptor.Name == "НастройкиИзображения")
                        continue;

                    // The PTZ filters that follow are checked in order, and the first continue
                    // drops the descriptor. Setting ReadOnly changes the descriptor object itself,
                    // not a copy.
                    if (descriptor.Category == "Поворотное устройство")
                    {
                        if (нетPTZУправлениеИзПриложения == false
                            && (descriptor.Name == "PTZ_Протокол"
                            || descriptor.Name == "PTZ_Адрес"
                            || descriptor.Name == "ПараметрыПоворотнойКамеры"
                            || descriptor.Name == "PTZ_Menu"))
                            continue;

                        // Example: a camera with УправляемаяPTZКамера set,
                        // ИспользоватьУправляемуюPTZКамеру on, an undefined protocol and no IP PTZ
                        // makes all three terms false. The protocol is then shown but cannot be
                        // edited.
                        if (descriptor.Name == "PTZ_Протокол" && !ptzПротоколРедактируемый)
                        {
                            descriptor.ReadOnly = true;
                        }

                        if (descriptor.Name == "ТочкиСоответствияСPTZКамерой")
                        {
                            if (этоВыбранТипКамеры_IP == false)
                                continue;
                        }
                        else if (descriptor.Name == "УправляемаяPTZКамера")
                        {
                            if (этоВыбранТипКамерыБезTILini == false)
                                continue;

                            if (этоВыбранТипКамерыБезPTZ == false)
                                descriptor.ReadOnly = true;
                        }
                        else if (descriptor.Name == "ИспользоватьУправляемуюPTZКамеру")
                        {
                            if (этоВыбранТипКамеры_Common == false)
                                continue;
                        }
                        else if (descriptor.DisplayName == "Меню")
                        {
                            if (этоВыбранТипКамерыРНЕТБезPTZ == false)
                                continue;
                        }
                        else if (descriptor.Name == "PanTiltTimeIntervalFromProject" ||
                            descriptor.Name == "PanTiltTimeInterval" ||
                            descriptor.Name == "IsContinuesPTZfromProject" ||
                            descriptor.Name == "IsContinuesPTZ")
                        {
                            if (ShowCommand == false)
                                continue;
                        }
                        else if (protocol == ProtocolType._UNDEFINE && descriptor.Name != "PTZ_Протокол")
                            continue;
                    }

                    // Any property of type СтатистикаКамеры is shown only for a camera bound to a
                    // cell, whatever its name.
                    if (descriptor.PropertyType == typeof(СтатистикаКамеры))
                        if (сохранятьТекущуюСтатистику == false)
                            continue;

                    if (downloadCamera == false)
                        if (descriptor.Name == "СтатистикаЗахвата")
                            continue;

                    if (показыватьОповещение == false)
                        if (descriptor.Category == "Оповещение")
                            continue;

                    if (показыватьРежимПолучения == false)
                        if (descriptor.Name == "ПолучатьКартинку")
                            continue;

                    if (показыватьПолныйКадр == false)
                        if (descriptor.Name == "ZoomHeightIsFullFrame")
                            continue;

                    // These two checks lock the property instead of hiding it. The sound output
                    // becomes read-only when no server audio device is on, and the picture mode
                    // becomes read-only when the picture cannot be regulated.
                    if (естьВключенныйЗвук == false)
                    {
                        if (descriptor.Name == "ВыводимыйЗвук")
                            descriptor.ReadOnly = true;
                    }
                    if (картинкаРегулируется == false)
                    {
                        if (descriptor.Name == "ПолучатьКартинку")
                            descriptor.ReadOnly = true;
                    }

                    // ПоложениеТитров passes this test only when titles are used for it. All the
                    // remaining filters and the final Add sit inside this test.
                    if (показыватьПоложениеТитров || descriptor.Name != "ПоложениеТитров")
                    {
                        if (показыватьPrivacyZone == false)
                            if (descriptor.Name == "PrivacyZone")
                                continue;

                        // While a restart is pending, the "Служебные" category is dropped except
                        // for these four fields. The checks below then decide whether each of
                        // those four stays.
                        if (!ожидаетсяПерезапуск || descriptor.Category != "Служебные" ||
                                descriptor.Name == "CamSourceType" || descriptor.Name == "Номер_платы_видеоввода" ||
                                    descriptor.Name == "Номер_входа" || descriptor.Name == "IP_forInfo")
                        {
                            if (показыватьCamSourceType == false)
                                if (descriptor.Name == "CamSourceType")
                                    continue;

                            // The camera source type can be changed only while the camera is off;
                            // otherwise it is shown read-only.
                            if (!камераВыключена && descriptor.Name == "CamSourceType")
                                descriptor.ReadOnly = true;

                            // The board and input numbers belong to analog inputs, and IP_forInfo
                            // belongs to IP inputs. For a collection, each selected camera must be
                            // of that kind for these fields to appear.
                            if (!этоАналоговыйВход && (descriptor.Name == "Номер_платы_видеоввода" || descriptor.Name == "Номер_входа"))
                                continue;

                            if (!этоIPВход && descriptor.Name == "IP_forInfo")
                                continue;

                            if (!включениеРазрешено && descriptor.Name == "Состояние")
                            {
                                // When enabling is not allowed, the description explains that a
                                // server restart or reverting the input type is required, and the
                                // state property is locked.
                                descriptor.setDescription("Был изменён тип видеовхода камеры. Включение камеры будет возможно только после перезапуска сервера или возвращения типа камеры в прежнее значение.");
                                descriptor.ReadOnly = true;
                            }

                            res.Add(descriptor);
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Non-IP cameras always pass. An Garnelio camera on the 8 interface passes only with its
        /// detector on. Other IP cameras pass only for the listed media types.
        /// </summary>
        private Boolean этоНеIPКамераИлиЭтоIPСДетектором(object obj)
        {
            // The cast with as returns null for any object that is not an IP camera, including
            // null itself, so all of those pass here.
            Imp.IPКамера list = obj as Imp.IPКамера;
            if (list == null)
                return true;
            else
            {
                if (list.MediaType == IPCamMediaType.Garnelio_8_interface)
                    return list.ДетекторGarnelio == ВклВыклType.Вкл;
                else
                    return list.MediaType == IPCamMediaType.Detector ||
                        list.MediaType == IPCamMediaType.IPCamAXIS ||
                        list.MediaType == IPCamMediaType.IPCamTwoWay ||
                        list.MediaType == IPCamMediaType.LowLatency ||
                        list.MediaType == IPCamMediaType.GANZ_LL ||
                        list.MediaType == IPCamMediaType.TCPClient ||
                        list.MediaType == IPCamMediaType.MultiStream;
            }
        }

        /// <summary>
        /// Returns true as soon as any device is on; an empty collection gives false. Every element
        /// is cast to IАудиоустройство, so an element of another type would throw.
        /// </summary>
        private bool проверитьСостояниеЗвуков(System.Collections.IEnumerable Аудиоустройства)
        {
            foreach (object jask in Аудиоустройства)
            {
                Imp.IАудиоустройство aud = (Imp.IАудиоустройство)jask;

                if (aud.Состояние == ВклВыклType.Вкл)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Shows the on/off state through the base enum converter. When converting to a string, it
    /// replaces the state with a restart note if any selected camera, on a server that supports
    /// switching between analog and IP, does not allow enabling. The first such camera returns at
    /// once.
    /// </summary>
    public class Видеовход_Состояние_Converter : EnumConverter
    {
        public Видеовход_Состояние_Converter()
            : base(typeof(ВклВыклType))
        {
        }

        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            if (destinationType == typeof(String) && context != null)
            {
                if (context.Instance is Видеовход)
                {
                    Видеовход камера = (Видеовход)context.Instance;
                    if (камера.Сервер.Версия.ПоддерживаемПереводAnalogIP && камера.ВключениеРазрешено == false)
                        return "[необходим перезапуск сервера]";
                }
                else if (context.Instance is System.Collections.ICollection)
                {
                    foreach (Видеовход камера in (System.Collections.ICollection)context.Instance)
                    {
                        if (камера.Сервер.Версия.ПоддерживаемПереводAnalogIP && камера.ВключениеРазрешено == false)
                            return "[необходим перезапуск сервера]";
                    }
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public class ВремяConverter : MyTimeConvertor
    {
        /// <summary>
        /// Only the Hours and Minutes components are printed, so days and seconds are dropped. For
        /// example, 1.02:05:30 becomes "02:05". A value that is not a TimeSpan throws on the cast.
        /// </summary>
        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            if (destinationType == typeof(String) && value != null)
            {
                TimeSpan ts = (TimeSpan)value;
                return ts.Hours.ToString().PadLeft(2, '0') + ":" + ts.Minutes.ToString().PadLeft(2, '0');
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// DateTime.MinValue lies about 62 billion seconds before 1970, which is below
        /// Int32.MinValue, so the clamp in time2timeIndex makes this Int32.MinValue.
        /// </summary>
        public static readonly int MinValue = ВремяConverter.time2timeIndex(DateTime.MinValue);

        /// <summary>
        /// Each year takes 366 slots starting from 1900: the quotient gives the year and the
        /// remainder is added as days. Example: 43980 gives 1900+120 = 2020, and 60 days after Jan
        /// 1 is Mar 1. Any failure, such as a year out of range, is rethrown as ArgumentException
        /// carrying the index.
        /// </summary>
        public static DateTime dayIndex2Date(int day_index)
        {
            try
            {
                int year = 1900 + day_index / 366;
                DateTime date = new DateTime(year, 1, 1);
                date = date.AddDays(day_index % 366);
                return date;
            }
            catch (Exception e)
            {
                throw new ArgumentException("Неверный day_index (" + day_index + ")", e);
            }
        }

        public static int date2dayIndex(DateTime дата)
        {
            // This is the inverse of dayIndex2Date. Example: Mar 1 2020 is day 61 of the year,
            // giving 120*366 + 60 = 43980. Non-leap years never use slot 365, so that slot maps to
            // Jan 1 of the next year in dayIndex2Date.
            return (дата.Year - 1900) * 366 + (дата.DayOfYear - 1);
        }

        /// <summary>
        /// Treats the index as seconds after 1970-01-01, with no time-zone conversion. The uint
        /// overload reaches dates beyond Int32.MaxValue seconds, and the int overload below also
        /// allows negative values, which give dates before 1970.
        /// </summary>
        public static DateTime timeIndex2time(uint time_index)
        {
            return new DateTime(1970, 1, 1).AddSeconds(time_index);
        }

        public static DateTime timeIndex2time(int time_index)
        {
            return new DateTime(1970, 1, 1).AddSeconds(time_index);
        }

        /// <summary>
        /// The seconds are clamped to the int range, and the cast then truncates toward zero.
        /// Example: 0.5 seconds before 1970 gives -0.5, which becomes 0.
        /// </summary>
        public static int time2timeIndex(DateTime time)
        {
            double result = time.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

            if (result < Int32.MinValue)
                return Int32.MinValue;

            if (result > Int32.MaxValue)
                return Int32.MaxValue;

            return (int)result;
        }
    }

    public class IPCamAudioCodecConverter : myEnumConverter
    {
        public IPCamAudioCodecConverter()
            : base(typeof(Decoders.AudioCodecType))
        {
        }

        /// <summary>
        /// Each bit enables one group of codec choices, and All (0x3F) sets all six bits. exclude
        /// XORs with All to give the complement within those bits; for example, exclude(uLaw) gives
        /// 0x3E.
        /// </summary>
        [Flags]
        enum ShowMask
        {
            None = 0,
            uLaw = 0x1,
            G726_24_32 = 0x2,
            G726_40 = 0x4,
            MSB_16_bit = 0x8,
            LSB_16_bit = 0x10,
            aLaw = 0x20,
            All = 0x3F,
        }
        static ShowMask exclude(ShowMask value)
        {
            return ShowMask.All ^ value;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // allowUse is never changed in this method, so the hide test in valid always passes
            // and showMask alone decides which codecs are listed.
            var allowUse = ShowMask.None;
            var showMask = ShowMask.None;

            // A single IP camera is wrapped in a one-element array. An unknown instance gives an
            // empty array, which leaves only Disable in the list. In a collection, any element
            // that is not an IPКамера throws during Cast.
            System.Collections.ICollection col = null;
            if (context.Instance is Imp.IPКамера)
            {
                col = new Imp.IPКамера[] { (Imp.IPКамера)context.Instance };
            }
            else if (context.Instance is System.Collections.ICollection)
            {
                col = (System.Collections.ICollection)context.Instance;
            }
            else
            {
                col = new Imp.IPКамера[] { };
            }

            foreach (var ipcam in col.Cast<Imp.IPКамера>())
            {
                // A non-null Description decides the result by itself: with Sound true every codec
                // is offered, and otherwise this camera adds nothing. The model checks run only
                // when Description is null. The masks are OR'd across cameras, so the list is the
                // union of codecs; an AXIS and a Dynacolor camera together give uLaw, G726_24_32,
                // G726_40 and aLaw.
                var descr = ipcam.Description;
                if (descr != null)
                {
                    if (descr.Sound == true)
                    {
                        showMask |= ShowMask.All;
                    }
                }
                else if (IPCamModelHelper.IsAXIS(ipcam.Model))
                {
                    showMask |= ShowMask.uLaw | ShowMask.G726_24_32;
                }
                else if (IPCamModelHelper.IsHikVisionMpx(ipcam.Model) ||
                    IPCamModelHelper.IsBewardN_RTSP_Like(ipcam.Model, ipcam.Протокол) ||
                    IPCamModelHelper.IsMicroDigitalLikeCam(ipcam.Model) ||
                    IPCamModelHelper.IsGANZLikeCam(ipcam.Model))
                {
                    showMask |= ShowMask.All;
                }
                else if (IPCamModelHelper.IsACTi(ipcam.Model))
                {
                    showMask |= ShowMask.All;
                }
                else if (IPCamModelHelper.IsDynacolor(ipcam.Model))
                {
                    showMask |= ShowMask.uLaw | ShowMask.G726_24_32 | ShowMask.G726_40 | ShowMask.aLaw;
                }
                else if (IPCamModelHelper.IsCamWithSound(ipcam.Model, ipcam.Сервер.Версия, ipcam.Протокол, ipcam.Description))
                {
                    showMask |= ShowMask.All;
                }
            }

            // Disable is always the first choice. The G726_24_32 bit adds two entries, so the full
            // mask gives eight choices: Disable, uLaw, aLaw, G726_24, G726_32, G726_40, big-endian
            // 16-bit and little-endian 16-bit.
            var values = new List<Decoders.AudioCodecType>() { Decoders.AudioCodecType.Disable };
            if (valid(showMask, allowUse, ShowMask.uLaw))
                values.Add(Decoders.AudioCodecType.PCM_uLaw);
            if (valid(showMask, allowUse, ShowMask.aLaw))
                values.Add(Decoders.AudioCodecType.PCM_aLaw);

            if (valid(showMask, allowUse, ShowMask.G726_24_32))
            {
                values.Add(Decoders.AudioCodecType.G726_24);
                values.Add(Decoders.AudioCodecType.G726_32);
            }
            if (valid(showMask, allowUse, ShowMask.G726_40))
                values.Add(Decoders.AudioCodecType.G726_40);
            if (valid(showMask, allowUse, ShowMask.MSB_16_bit))
                values.Add(Decoders.AudioCodecType.PCM_16bit_BigEndian);
            if (valid(showMask, allowUse, ShowMask.LSB_16_bit))
                values.Add(Decoders.AudioCodecType.PCM_16bit_LittleEndian);
            return new TypeConverter.StandardValuesCollection(values);
        }

        /// <summary>
        /// A codec group is valid when its bit is set in show and clear in hide.
        /// </summary>
        private static bool valid(ShowMask show, ShowMask hide, ShowMask value)
        {
            return ((show & value) != 0) && ((hide & value) == 0);
        }
    }

    /// <summary>
    /// Hides ДекодерЗвука unless every selected player uses AXIS audio. An empty collection leaves
    /// the flag true, so the decoder stays visible in that case.
    /// </summary>
    public class ЗвукВПлеереConverter : СложныйОбъектConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection pdc = base.GetProperties(context, value, attributes);

            bool showAudioCodec = true;
            if (context.Instance is Imp.ЗвукВПлеере)
            {
                var player = (Imp.ЗвукВПлеере)context.Instance;
                showAudioCodec = player.IsAxisAudio;
            }
            else if (context.Instance is System.Collections.ICollection)
            {
                foreach (Imp.ЗвукВПлеере player in (System.Collections.ICollection)context.Instance)
                {
                    showAudioCodec &= player.IsAxisAudio;
                }
            }

            PropertyDescriptorCollection res = new PropertyDescriptorCollection(null);
            foreach (MyPropertyDescriptor descriptor in pdc)
            {
                if (showAudioCodec || descriptor.Name != "ДекодерЗвука")
                {
                    res.Add(descriptor);
                }
            }

            return res;
        }
    }

    /// <summary>
    /// Marks the first descriptor whose property type is ПраваНаПросмотрАрхива as read-only, then
    /// stops because of the break. It returns the same collection it received from the base call,
    /// with nothing removed.
    /// </summary>
    public class ДоступСОбщимиПравамиПросмотраConverter : СложныйОбъектConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection pdc = base.GetProperties(context, value, attributes);

            foreach (MyPropertyDescriptor descriptor in pdc)
            {
                if (descriptor.PropertyType == typeof(ПраваНаПросмотрАрхива))
                {
                    descriptor.ReadOnly = true;
                    break;
                }
            }

            return pdc;
        }
    }
}
