/*
 * Supplies TypeConverter classes that decide how property-grid rows for camera and server
 * statistics and for event settings are shown, hidden and edited. The statistics converters first
 * ask the base complex-object converter for its property descriptors. They then inspect
 * context.Instance, which is either one object or an ICollection when several are selected, and
 * drop rows the selection cannot fill. The event converters turn enum, bool, bit-mask and argument
 * values into Russian display text, and several expose static convert2string helpers that build
 * the same text outside a converter. The macro and camera-argument converters read services
 * through context.GetService and fall back to plain numbers or skip lookups when the service is
 * absent.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using vi;
using ВидеоКлиент.Imp.Hardware;

namespace ВидеоКлиент.utils.Convertors
{
    #region СтатистикаКамеры

    /// <summary>
    /// Shows the requested stream speed of a camera statistics row. For an H.264 IP camera it shows
    /// a two-way label (all frames versus key frames only) in place of a speed.
    /// </summary>
    public class СтатистикаЗапрошеноConverter : TypeConverter
    {
        /// <summary>
        /// Threshold for the H.264 label. The comparison below is strict, so a value exactly equal
        /// to this limit still reads "Только опорные".
        /// </summary>
        static readonly VideoStreamSpeed IFramesLimit = new VideoStreamSpeed(8f);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // context.Instance is cast straight to СтатистикаКамеры, so this converter only works
            // on properties of that type. The camera is then tried as an IPКамера, and any other
            // camera kind leaves c null.
            var c = ((Imp.СтатистикаКамеры)context.Instance).Камера as Imp.IPКамера;

            // This branch returns the label before destinationType is checked, so an H.264 IP
            // camera yields a string whatever type was requested.
            if (c != null && c.IsH264)
                return (((VideoStreamSpeed)value) > IFramesLimit ? "Все кадры" : "Только опорные");

            if (destinationType == typeof (string) && value != null)
            {
                // VideoStreamSpeed gets its own speed formatting. Any other non-null value falls
                // back to its ToString text.
                if (value is VideoStreamSpeed)
                    return ((VideoStreamSpeed) value).ToSpeedString();
                return value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Hides detailed statistics rows unless the project's user settings turn on extended
    /// statistics.
    /// </summary>
    public class СтатистикаКамерыBaseConverter : СложныйОбъектConverter
    {
        public override System.ComponentModel.PropertyDescriptorCollection GetProperties(System.ComponentModel.ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Stays false when no Видеовход or ВидеоВПлеере is found, so the reduced row set is
            // then shown.
            bool isDebug = false;
            var t = context.Instance as System.Collections.ICollection;
            if (t != null)
            {
                // With a multi-selection, only the first element that is a Видеовход or
                // ВидеоВПлеере decides the setting. The break stops the scan there, so later
                // elements are never consulted.
                foreach (var i in t)
                {
                    Imp.Видеовход vh1 = i as Imp.Видеовход;
                    if (vh1 != null)
                    {
                        isDebug = vh1.Сервер.СистемныеОбъекты.рабочийПроект.GetПользовательскиеУстановки().ExtendedStatistic;
                        break;
                    }
                    var vp = i as Imp.ВидеоВПлеере;
                    if (vp != null)
                    {
                        isDebug = vp.Сервер.СистемныеОбъекты.рабочийПроект.GetПользовательскиеУстановки().ExtendedStatistic;
                        break;
                    }
                }
            }
            else
            {
                Imp.Видеовход vh1 = context.Instance as Imp.Видеовход;
                if (vh1 != null)
                {
                    isDebug = vh1.Сервер.СистемныеОбъекты.рабочийПроект.GetПользовательскиеУстановки().ExtendedStatistic;
                }
                else
                {
                    Imp.ВидеоВПлеере vp = context.Instance as Imp.ВидеоВПлеере;
                    if (vp != null)
                    {
                        isDebug = vp.Сервер.СистемныеОбъекты.рабочийПроект.GetПользовательскиеУстановки().ExtendedStatistic;
                    }
                }
            }

            // The descriptors come from СложныйОбъектConverter. With extended statistics on they
            // are returned untouched.
            var prs = base.GetProperties(context, value, attributes);
            if (isDebug)
                return prs;

            var spResult = new System.ComponentModel.PropertyDescriptorCollection(null);
            // The foreach casts every descriptor to MyPropertyDescriptor, because the filter needs
            // its Порядок value.
            foreach (MyPropertyDescriptor pr in prs)
            {
                // isDebug is always false here, so this keeps only rows with Порядок of 5 or less.
                // A row with Порядок 5 stays and one with 6 is dropped.
                if (!(isDebug || pr.Порядок > 5))
                    spResult.Add(pr);
            }

            return (spResult);
        }
    }

    /// <summary>
    /// Adds per-camera filtering on top of the base filtering. "Захвачено" needs debug mode,
    /// "Ограничение" needs a camera that is not Garnelio H.264, and the two max-frame-size rows need
    /// H.264.
    /// </summary>
    public class СтатистикаКамерыConverter : СтатистикаКамерыBaseConverter
    {
        /// <summary>
        /// base.GetProperties runs the ExtendedStatistic filter of СтатистикаКамерыBaseConverter
        /// first. The name-based filter below is then applied to what that filter kept.
        /// </summary>
        public override System.ComponentModel.PropertyDescriptorCollection GetProperties(System.ComponentModel.ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Each flag means that at least one selected camera can supply the matching row. A row
            // is hidden only when no camera in the selection can.
            bool isDebug = false, isH264IP = false, isH264 = false;
            var t = context.Instance as System.Collections.ICollection;
            if (t != null)
            {
                foreach (var i in t)
                {
                    var cam = i as Imp.Видеовход;
                    if (cam != null)
                    {
                        // Debug mode needs server protocol version 0, and also needs either a
                        // camera that is not IsPRO25 or ExtendedStatistic turned on.
                        if (!cam.IsPRO25 || cam.Сервер.СистемныеОбъекты.рабочийПроект.GetПользовательскиеУстановки().ExtendedStatistic)
                        {
                            if (cam.Сервер.Версия.ProtocolVersion == 0)
                                isDebug = true;
                        }
                        if (!cam.IsEvveDex)
                            isH264IP = true;
                        if (cam.IsH264)
                            isH264 = true;

                        // Once all three flags are true, no further camera can change the result,
                        // so the scan stops early.
                        if (isDebug && isH264IP && isH264)
                            break;
                    }
                }
            }
            else
            {
                var cam = context.Instance as Imp.Видеовход;
                if (cam != null)
                {
                    // Single-selection form of the same three rules. A non-camera instance leaves
                    // every flag false, which hides all three row groups.
                    isDebug = (!cam.IsPRO25 || cam.Сервер.СистемныеОбъекты.рабочийПроект.GetПользовательскиеУстановки().ExtendedStatistic) && cam.Сервер.Версия.ProtocolVersion == 0;
                    isH264IP = !cam.IsEvveDex;
                    isH264 = cam.IsH264;
                }
            }

            var prs = base.GetProperties(context, value, attributes);
            // When every flag is true, nothing would be removed, so the base result is returned
            // without building a new collection.
            if (!isDebug || !isH264IP || !isH264)
            {
                var spResult = new System.ComponentModel.PropertyDescriptorCollection(null);
                foreach (MyPropertyDescriptor pr in prs)
                {
                    // The nested conditions add a row only when none of the three rules hides it.
                    // For example, a non-H.264 camera with isDebug true keeps "Захвачено" but
                    // loses IFrameMaxSize and DeltaFrameMaxSize.
                    if (!(!isDebug && pr.Name == "Захвачено"))
                    {
                        if (!(!isH264IP && pr.Name == "Ограничение"))
                            if (!(!isH264 && (pr.Name == "IFrameMaxSize" || pr.Name == "DeltaFrameMaxSize")))
                                spResult.Add(pr);
                    }
                }

                return (spResult);
            }
            return prs;
        }

    }

    #endregion

    #region ServerStatisticConverter

    /// <summary>
    /// Hides server statistics rows the selected server or servers cannot fill: traffic counters
    /// with no value, processor load without extended statistics, unsupported or unconfigured
    /// network adapters, and gateway traffic without tunnels.
    /// </summary>
    public class ServerStatisticConverter : СложныйОбъектConverter
    {
        public override System.ComponentModel.PropertyDescriptorCollection GetProperties(System.ComponentModel.ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // All flags start false, so an instance that is neither a server nor a collection
            // hides every conditional row.
            bool isTrafIn = false, isTrafOut = false, isProcessor = false, isEthernet = false, isEthernet2 = false, isEthernet3 = false, isEthernet4 = false, isGateway = false;

            var t = context.Instance as System.Collections.ICollection;
            if (t != null)
            {
                foreach (var i in t)
                {
                    var srv = i as Imp.Сервер;
                    if (srv != null)
                    {
                        // The traffic flags and isProcessor only ever turn on inside the loop, so
                        // across a multi-selection they mean "at least one server".
                        if (srv.Статистика.ТрафикВход.HasValue)
                            isTrafIn = true;
                        if (srv.Статистика.ТрафикИсход.HasValue)
                            isTrafOut = true;
                        isProcessor |= srv.СистемныеОбъекты.рабочийПроект.GetПользовательскиеУстановки().ExtendedStatistic;
                        // The Ethernet and gateway flags are assigned rather than combined, so
                        // they take the value of the last server examined before the loop ends or
                        // breaks.
                        isEthernet = srv.Версия.SupportEthernetSpeedStatistic;
                        // A second adapter counts only when the version supports it, the adapter
                        // is switched on (Вкл), and its address is not IPAddress.Any.
                        isEthernet2 = isEthernet && srv.Версия.ПоддерживаемСеть2 && srv.Сетевуха2 == ВклВыклType.Вкл && !srv.IP_reg2.Equals(System.Net.IPAddress.Any);
                        isEthernet3 = isEthernet && srv.Версия.ПоддерживаемСеть4 && srv.Сетевуха3 == ВклВыклType.Вкл && !srv.IP_reg3.Equals(System.Net.IPAddress.Any);
                        isEthernet4 = isEthernet && srv.Версия.ПоддерживаемСеть4 && srv.Сетевуха4 == ВклВыклType.Вкл && !srv.IP_reg4.Equals(System.Net.IPAddress.Any);
                        // Gateway traffic is shown only when tunnelling is supported and at least
                        // one tunnel is reported.
                        isGateway = srv.Версия.IsSupportTunneling && srv.TunnelStatistic.Tunnels > 0;
                        // The loop stops once both traffic values are known to exist. Servers
                        // after that point are never examined.
                        if (isTrafIn && isTrafOut)
                            break;
                    }
                }
            }
            else
            {
                var srv = context.Instance as Imp.Сервер;
                if (srv != null)
                {
                    isTrafIn = srv.Статистика.ТрафикВход.HasValue;
                    isTrafOut = srv.Статистика.ТрафикИсход.HasValue;
                    isProcessor |= srv.СистемныеОбъекты.рабочийПроект.GetПользовательскиеУстановки().ExtendedStatistic;
                    isEthernet = srv.Версия.SupportEthernetSpeedStatistic;
                    isEthernet2 = isEthernet && srv.Версия.ПоддерживаемСеть2 && srv.Сетевуха2 == ВклВыклType.Вкл && !srv.IP_reg2.Equals(System.Net.IPAddress.Any);
                    isEthernet3 = isEthernet && srv.Версия.ПоддерживаемСеть4 && srv.Сетевуха3 == ВклВыклType.Вкл && !srv.IP_reg3.Equals(System.Net.IPAddress.Any);
                    isEthernet4 = isEthernet && srv.Версия.ПоддерживаемСеть4 && srv.Сетевуха4 == ВклВыклType.Вкл && !srv.IP_reg4.Equals(System.Net.IPAddress.Any);
                    isGateway = srv.Версия.IsSupportTunneling && srv.TunnelStatistic.Tunnels > 0;
                }
            }

            var prs = base.GetProperties(context, value, attributes);
            var spResult = new System.ComponentModel.PropertyDescriptorCollection(null);
            // Each descriptor is cast to MyPropertyDescriptor and kept only if every nested rule
            // lets it through.
            foreach (MyPropertyDescriptor pr in prs)
            {
                if (!(!isTrafIn && pr.Name == "ТрафикВход"))
                {
                    if (!(!isTrafOut && pr.Name == "ТрафикИсход"))
                    {
                        if (!(!isProcessor && (pr.Name == "ПроцессорКлиента" || pr.Name == "ПроцессорСервера")))
                        {
                            // "Ethernet1" needs both the general Ethernet statistic support and
                            // isEthernet2. "Ethernet0" needs only the general support.
                            if (!(!isEthernet && (pr.Name == "Ethernet0" || pr.Name == "Ethernet1")))
                            {
                                if (!(!isEthernet2 && pr.Name == "Ethernet1"))
                                {
                                    if (!(!isEthernet3 && pr.Name == "Ethernet2"))
                                    {
                                        if (!(!isEthernet4 && pr.Name == "Ethernet3"))
                                        {
                                            if (!(!isGateway && pr.Name == "GatewayTraffic"))
                                            {
                                                spResult.Add(pr);
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return (spResult);
        }
    }

    #endregion

    public class ТипСобытияConvertor : TypeConverter
    {
        /// <summary>
        /// Display names indexed by enum value plus one. Position 0 covers the value -1, and the
        /// seven entries cover values -1 to 5.
        /// </summary>
        internal static string[] значения =
            {
                    "[игнорировать]",
                    "Низкий",
                    "Тревога на камере",
                    "Средний",
                    "Ошибка пользователя",
                    "Ошибка в системе",
                    "Высокий"
                };

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                // value is cast unconditionally to ТипСобытияEnum, so only that enum type may
                // reach this converter.
                var ans = ((ТипСобытияEnum)value);
                // Shifts by one to skip the array's first slot. For example, value 0 gives index
                // 1, "Низкий", and value 5 gives index 6, "Высокий".
                int i = (int)ans + 1;
                if (i >= 0 && i < значения.Length)
                    return значения[i];
                else
                    return ans.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }


    /// <summary>
    /// Offers a drop-down of pin or loop counts from 0 up to the limit of the selected group or
    /// groups, and rejects any other typed number.
    /// </summary>
    public class ЧислоКонтактовConverter : System.ComponentModel.Int32Converter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // 8 is both the default and the cap for a multi-selection, because the loop below can
            // only lower it. An empty collection therefore offers 0 to 8.
            int numberOfPins = 8;
            var cls = context.Instance as Imp.Hardware.IГруппаШлейфовИлиPins;
            if (cls != null)
                numberOfPins = cls.defaultNumPins;
            else
            {
                var t = context.Instance as System.Collections.ICollection;
                if (t != null)
                {
                    // Every element is cast to IГруппаШлейфовИлиPins. The smallest defaultNumPins
                    // wins, so groups of 4 and 6 pins offer 0 to 4.
                    foreach (IГруппаШлейфовИлиPins dd in t)
                    {
                        numberOfPins = Math.Min(numberOfPins, dd.defaultNumPins);
                    }
                }
                else
                    numberOfPins = 0;
            }

            var schl = new System.Collections.ArrayList(numberOfPins);
            // The bound is inclusive, so numberOfPins + 1 values are listed. For example, 4 gives
            // 0, 1, 2, 3, 4.
            for (int i = 0; i <= numberOfPins; ++i)
                schl.Add(i);

            return new System.ComponentModel.TypeConverter.StandardValuesCollection(schl);
        }
    }
}

namespace ВидеоКлиент.utils.Convertors.События 
{
    /// <summary>
    /// Shows and edits the analytics event type of a camera event. The value is visible only when
    /// the event is an analytics detector alarm.
    /// </summary>
    public class AnaliticsEventTypeIndexConverter : MyMenu.myEnumConverter
    {
        public AnaliticsEventTypeIndexConverter()
            :base(typeof(AnalyticsEventType))
        {            
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string))
                return base.ConvertTo(context, culture, value, destinationType);

			// For events that are not detector alarms, the grid cell shows an empty string in
			// place of the enum name.
			if (!IsAnalyticCam(context.Instance))
			    return string.Empty;

			return base.ConvertTo(context, culture, value, destinationType);
        }
		
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{		   
		   // Null-conditional access lets a call without a context answer false, which hides the
		   // drop-down.
		   return IsAnalyticCam(context?.Instance);
		}

		/// <summary>
		/// Shared test used by both analytics converters. It is true only when a camera event, or
		/// camera event arguments, carry ALARMON_DETECTOR as Параметр, and every other instance
		/// type gives false.
		/// </summary>
		internal static bool IsAnalyticCam(object instance)
		{
			if (instance is Imp.События.СобытиеНаКамере ce)
                return ce.Параметр == packetParser.EEventType.ALARMON_DETECTOR;

			if (instance is Imp.События.АргументыСобытияДляКамеры aecam)
                return aecam.Параметр == packetParser.EEventType.ALARMON_DETECTOR;

			return false;
		}
		   
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{			
			// Lists every AnalyticsEventType value in declaration order.
			return new StandardValuesCollection(Enum.GetValues(typeof(AnalyticsEventType)).Cast<AnalyticsEventType>().ToArray());
		}
    }

    /// <summary>
    /// Shows a bool as the start or end of an analytics event. For the HikFever type it shows the
    /// bool as a temperature condition instead.
    /// </summary>
    public class AnalyticsEventTypeConvertor : TypeConverter
    {
        private const string НачалоСобытия = "Начало события";
        private const string КонецСобытия = "Конец события";
        private const string ЛюбаяТемпература = "Любая температура";
        private const string ВысокаяТемпература = "Высокая температура";

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string))
                return base.ConvertTo(context, culture, value, destinationType);

            if (!AnaliticsEventTypeIndexConverter.IsAnalyticCam(context.Instance))
                return string.Empty;
            
            if (value != null)
                                                {
                    // The value is cast to bool, so this converter is only for bool properties.
                    var boolValue = (bool)value;
                    var ce = context.Instance as Imp.События.СобытиеНаКамере;

                    // Only a СобытиеНаКамере carries AnalyticsEventType. For
                    // АргументыСобытияДляКамеры, ce is null and the start/end texts are used.
                    if (ce?.AnalyticsEventType == AnalyticsEventType.HikFever)
                            return !boolValue ? ВысокаяТемпература : ЛюбаяТемпература;

                    return !boolValue ? КонецСобытия : НачалоСобытия;
                }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Only the exact texts "Начало события" and "Любая температура" parse to true. Every
        /// other string parses to false.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s != null)
                return s == НачалоСобытия || s == ЛюбаяТемпература;
            return base.ConvertFrom(context, culture, value);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return AnaliticsEventTypeIndexConverter.IsAnalyticCam(context.Instance);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The drop-down offers only true and false, shown through ConvertTo as the two texts
            // that fit the event type.
            if (AnaliticsEventTypeIndexConverter.IsAnalyticCam(context.Instance))
                return new StandardValuesCollection(new object[] { true, false });

            return base.GetStandardValues(context);
        }

    }

    public class АргументыСобытияДляКамерыConvertor : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string) || value == null)
                return base.ConvertTo(context, culture, value, destinationType);

            // The server dispatcher comes from the context's services. It is used only to resolve
            // the source camera and may be absent.
            var dispatcher = (Imp.ДиспетчерСерверов)context.GetService(typeof(Imp.ДиспетчерСерверов));
            var e = (Imp.События.АргументыСобытияДляКамеры)value;

            // The base text is the event parameter's name, built by the parameter converter's
            // shared helper.
            var ret = СобытиеНаКамере_ПараметрConvertor.convert2string(e.Параметр);

            if (dispatcher != null)
            {
                // Resolves the event's source marker to a video input. When that input is an IP
                // camera, the zone list is left out.
                var cam = Imp.Helpers.найтиОбъектПоМаркеру(dispatcher, null, e.МаркерИсточника, false) as Imp.Видеовход;
                if (cam is Imp.IPКамера)
                    return ret;
            }

            // Guard on and off events carry no zones. Every other parameter gets the zone list,
            // which reads "[нет]" when no zone bit is set.
            if (e.Параметр != packetParser.EEventType.GUARD_ON && e.Параметр != packetParser.EEventType.GUARD_OFF)
                ret += " в зоне: " + ЗоныConverter.convertHelper(e.Зоны, e.НазванияЗонДетектора);

            return ret;
        }
    }

    public class АргументыСобытияДляКонтактаConvertor : TypeConverter
    {
        /// <summary>
        /// Joins the selected contact transitions into one line. Both true gives "Замыкание,
        /// Размыкание", and only closing gives "Замыкание" once the trailing separator is trimmed.
        /// </summary>
        public static string convert2string(bool замыкание, bool размыкание)
        {
            if (!замыкание && !размыкание)
                return "[нет]";

            string value = string.Empty;
            if (замыкание)
                value += "Замыкание, ";
            if (размыкание)
                value += "Размыкание";
            return value.TrimEnd(new char[] { ',', ' ' });
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string) || value == null)
                return base.ConvertTo(context, culture, value, destinationType);

            var e = (Imp.События.АргументыСобытияДляКонтакта)value;
            return convert2string(e.Замыкание, e.Размыкание);
        }
    }

    public class АргументыСобытияДляСервераConvertor : TypeConverter
    {
        public const string Подключение = "Подключение";
        public const string Отключение = "Отключение";
        public const string ПотеряВинта = "Потеря работоспособности диска";

        /// <summary>
        /// Builds a comma-separated list of the selected server events. All three false gives
        /// "[нет]".
        /// </summary>
        public static string convert2string(bool подключение, bool отключение, bool потеряВинта)
        {
            if (!подключение && !отключение && !потеряВинта)
                return "[нет]";

            string value = string.Empty;
            if (подключение)
                value += "Подключение, ";
            if (отключение)
                value += "Отключение, ";
            if (потеряВинта)
                value += "Потеря работоспособности диска, ";
            // Each part adds a trailing ", ", and TrimEnd strips it from the last one. For
            // example, connect plus disk loss gives "Подключение, Потеря работоспособности диска".
            return value.TrimEnd(new char[] { ',', ' ' });
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string) || value == null)
                return base.ConvertTo(context, culture, value, destinationType);

            var e = (Imp.События.АргументыСобытияДляСервера)value;
            return convert2string(e.Подключение, e.Отключение, e.ПотеряВинта);
        }
    }

    public class АргументыСобытияДляШлейфаConvertor : TypeConverter
    {
        public const string Постановка = "Постановка";
        public const string Снятие = "Снятие";
        public const string Тревога = "Тревога";

        public static string convert2string(Imp.События.АргументыСобытияДляШлейфа args)
        {
            return convert2string(args.ПоставилиНаОхрану, args.СнялиСОхраны, args.Тревога);
        }

        /// <summary>
        /// Unlike the other helpers, this one checks for emptiness after building the text. The
        /// result is the same: no flags give "[нет]".
        /// </summary>
        public static string convert2string(bool поставилиНаОхрану, bool снялиСОхраны, bool тревога)
        {
            string value = string.Empty;
            if (поставилиНаОхрану)
                value += "Постановка, ";
            if (снялиСОхраны)
                value += "Снятие, ";
            if (тревога)
                value += Тревога;
            if (value.Length == 0)
                return "[нет]";
            return value.TrimEnd(new char[] { ',', ' ' });
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Uses a safe cast, so a value of another type falls through to the base converter
            // instead of throwing.
            var e = value as Imp.События.АргументыСобытияДляШлейфа;
            if (destinationType != typeof(string) || e == null)
                return base.ConvertTo(context, culture, value, destinationType);

            return convert2string(e);
        }
    }

    public class ЗоныConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                var tg = context.Instance as Imp.События.СобытиеНаКамере;
                return convertHelper((uint)value, tg?.НазванияЗонДетектора);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Turns the low 8 bits of a zone mask into names, or into 1-based numbers when no name
        /// table is given. For example, mask 5 (bits 0 and 2) gives "1, 3". Bits above the eighth
        /// are ignored.
        /// </summary>
        public static string convertHelper(uint зоны, Imp.IНазванияЗонДетектора названияЗонДетектора)
        {
            string value = "";
            uint flag = 1;
            for (int i = 0; i < 8; i++)
            {
                if ((зоны & flag) != 0)
                {
                    // The name table is indexed by the zero-based bit position, while the numeric
                    // fallback adds one.
                    value += (названияЗонДетектора != null ? названияЗонДетектора[i] : (i + 1).ToString()) + ", ";
                }
                flag = flag << 1;
            }
            value = value.TrimEnd(new char[] { ',', ' ' });
            if (value.Length == 0)
                return "[нет]";
            return value;
        }
    }

    public class КлавишаConverter : TypeConverter
    {
        public static string convert2string(System.Windows.Forms.Keys value)
        {
            // Keys value 0, Keys.None, shows as "[нет]". Any other key or combination shows its
            // enum name.
            return value != 0 ? value.ToString() : "[нет]";
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                return convert2string((System.Windows.Forms.Keys)value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Maps macro ids to their captions and back, using the macro list service. The value -1 stands
    /// for "no macro".
    /// </summary>
    public class МакросConverter : TypeConverter
    {
        const string НЕТ = "[нет]";


        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                int macros = (int)value;
                if (macros == -1)
                    return НЕТ;

                // Without the service, or when the id is not in the list, the id is shown in
                // brackets, for example "[12]".
                var svc = (IСписокИмёнМакросовService)context.GetService(typeof(IСписокИмёнМакросовService));
                if (svc != null)
                {
                    foreach (var m in svc.СписокМакросов)
                    {
                        if (m.macros_id == macros)
                            return m.caption;
                    }
                }

                return "[" + macros + "]";
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var svc = (IСписокИмёнМакросовService)context.GetService(typeof(IСписокИмёнМакросовService));
            if (svc != null)
            {
                var arr = new System.Collections.ArrayList();
                // -1 leads the list so that "[нет]" is always the first choice.
                arr.Add(-1);
                foreach (var m in svc.СписокМакросов)
                {
                    arr.Add(m.macros_id);
                }
                return new StandardValuesCollection(arr);
            }
            else
                return base.GetStandardValues(context);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null value maps to -1, meaning no macro.
            if (value == null)
                return -1;

            if (value is int)
                return value;

            if (value is string)
            {
                var svc = (IСписокИмёнМакросовService)context.GetService(typeof(IСписокИмёнМакросовService));
                if (svc != null)
                {
                    string s = (string)value;
                    if (s == НЕТ)
                        return -1;

                    // Captions are matched exactly. An unknown caption, including a bracketed id
                    // such as "[12]", maps to -1.
                    foreach (var m in svc.СписокМакросов)
                    {
                        if (m.caption == s)
                            return m.macros_id;
                    }

                    return -1;
                }
            }

            // Strings reach the base converter only when the macro service is missing.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
