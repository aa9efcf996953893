/*
 * Turns journal records of a video server, each a command byte plus a text argument, into readable
 * Russian descriptions, and carries the login and host of the user behind the record.
 * построитьОписание is the dispatcher: it switches on the command and parses the argument with
 * prefix checks, splits and regular expressions. It resolves camera, audio and controller ordinals
 * against the server's device lists through the найти* lookups, and shows the raw index in
 * brackets when a parse or lookup fails. Drive bit masks, IP-camera errors and HTTP status codes
 * have their own formatters, two of which are static and can be called without an instance.
 */
using System;
using vi;
using Domination.Utils;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using System.Linq;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Adds the login and source host to the base input/output event. Equality and hashing include
    /// both, so two records that differ only in user or host are distinct.
    /// </summary>
    public abstract class СобытиеЖурнала: СобытиеВводаВывода
    {
        String login;
        /// <summary>
        /// ToString compares the start of the base text with this phrase to decide whether to
        /// append the user suffix.
        /// </summary>
        private const string ПОТЕРЯ_СИГНАЛА = "Потеря сигнала";
        private const string ВОССТАНОВЛЕНИЕ_СИГНАЛА = "Восстановлен сигнал";
        /// <summary>
        /// Settings-key prefix of controller entries. It is stripped before the bracketed
        /// controller number is read, both in the command-1 settings branch and in commands 22/23.
        /// </summary>
        private const string hw_com1_ = "hw.com1.";

        /// <summary>
        /// Appends the user in quotes and the host in parentheses, e.g. '… пользователем "admin"
        /// (host)'. The suffix is left off when the base text begins with the signal-loss phrase.
        /// </summary>
        public override String ToString()
        {
            string str = base.ToString();
            if(!str.StartsWith(ПОТЕРЯ_СИГНАЛА))
            {
                str = str + " пользователем \"" + login + "\" (" + IP + ")";
            }
            return str;
        }

        /// <summary>
        /// Host given to the constructor. It may be null, and Equals and GetHashCode handle that
        /// case explicitly.
        /// </summary>
        public String IP { get; }

        public String Login { get { return login; } }

        /// <summary>
        /// The base receives an empty description and the server's marker. The marker is read by
        /// casting the server to IОбъектСМаркером, so the server passed in must implement that
        /// interface or the cast throws.
        /// </summary>
        protected СобытиеЖурнала(String host, String login, DateTime time, ТипСобытияEnum ТипСобытия, IСервер сервер)
            : base("", ТипСобытия, ((IОбъектСМаркером)сервер).Маркер, сервер, time)
        {
            this.IP = host;
            this.login = login;
        }

        /// <summary>
        /// XORs the base hash with the hash of IP (skipped when IP is null) and of Login. These are
        /// the same fields Equals compares, so equal objects hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();
            if (IP != null) hash ^= IP.GetHashCode();
            return hash ^ Login.GetHashCode();
        }

        /// <summary>
        /// Base equality must hold first. The other object must also be a СобytiеЖурнала; if it is
        /// not, the result is false even when the base accepts it. Login must be non-null, because
        /// both this method and GetHashCode call methods on it.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }
            СобытиеЖурнала other = obj as СобытиеЖурнала;
            if (other != null)
            {
                // If both IPs are set, they are compared as text. If exactly one is null, the
                // objects are unequal. If both are null, the comparison falls through to the login
                // check.
                if (other.IP != null && IP != null)
                {
                    if (!other.IP.Equals(IP))
                    {
                        return false;
                    }
                }
                else if (other.IP != null || IP != null)
                {
                    return false;
                }
                return other.Login.Equals(Login);
            }
            return false;
        }

        /// <summary>
        /// Maps a journal command code and its text argument to a description. Inside this method
        /// the сервер parameter shadows the inherited member, while the private lookups it calls
        /// (найтиКамеру, найтиЗвук, найтиКонтроллёр) read the inherited one. isPlayer is only
        /// forwarded to IPCameraGPIO.
        /// </summary>
        protected String построитьОписание(byte command, string value, IСервер сервер, bool isPlayer)
        {
            switch (command)
            {
                case 6:
                    return "Добавлен пользователь \"" + value + "\"";
                case 5:
                    return "Удалён пользователь \"" + value + "\"";
                case 29:
                // Codes 29 and 30 share one formatter, which chooses "copy" or "delete" from the
                // code.
                case 30: return построитьОписаниеСобытияСменногоУстройства(value, command);
                case 31: return построитьОписаниеСобытияMount(value);
                case 13: return "Управление поворотной камерой";
                case 25:
                // value is the camera ordinal. If it does not parse or no camera matches, the raw
                // value is shown in brackets; for example, "7" with no camera 7 gives 'Управление
                // поворотной камерой [7]'. Code 33 omits the word 'поворотной '.
                case 33:
                    {
                        Imp.IВидеовход cam = null;
                        try
                        {
                            int index = int.Parse(value);

                            cam = найтиКамеру(index);
                        }
                        catch { }
                        string descr = "Управление ";
                        if (command != 33) descr += "поворотной ";
                        descr += "камерой "; descr += cam == null ? "[" + value + "]" : "\"" + cam.ToString() + "\"";
                        return descr;
                    }
                case 2:
                    {
                        // Code 2 is described exactly as code 1 with the same arguments, prefixed
                        // with '[Временно] '.
                        String desc = построитьОписание(1, value, сервер, isPlayer);
                        return "[Временно] " + desc;
                    }
                case 1:
                    {
                        // Signal notifications are matched by prefix, and each returns at once.
                        // The subject is the field after the first '=', because Split('=')[1]
                        // takes the second field.
                        if (value.StartsWith("signal ipcam="))
                        {
                            return построитьОписаниеСобытияIPКамеры(value);
                        }
                        if (value.StartsWith("signal camIO="))
                        {
                            return IPCameraGPIO.TranslateAndDispatch(value.Substring("signal camIO=".Length), сервер, isPlayer);
                        }
                        if (value.StartsWith("signal nosignal="))
                        {
                            // For example, 'signal nosignal=3' splits into 'signal nosignal' and
                            // '3', so camera ordinal 3 is named.
                            value = value.Split('=')[1];
                            return "Потеря сигнала на камере " + построитьНазваниеКамеры(value);
                        }
                        // Only detector reports ending in '=0' count as restored signal, and the
                        // length test requires text between the two '=' signs. For example,
                        // 'signal detector=4=0' names camera 4. Other detector values fall through
                        // to the settings branches below.
                        if (value.StartsWith("signal detector=") && value.EndsWith("=0") && value.Length >= "signal detector=?=0".Length)
                        {
                            value = value.Split('=')[1];
                            return "Восстановлен сигнал на камере " + построитьНазваниеКамеры(value);
                        }
                        if (value.StartsWith("signal hddfail="))
                        {
                            value = value.Split('=')[1];
                            return "Потеря работоспособности носителя '" + value + "'";
                        }
                        if (value.StartsWith("signal hddrestore="))
                        {
                            value = value.Split('=')[1];
                            return "Восстановлена работоспособность носителя '" + value + "'";
                        }
                        if (value.StartsWith("signal access=denied"))
                        {
                            // The text after 'signal access=denied' is read in order: the host up
                            // to ':', then a port number, then the remainder as the user name.
                            var broken = new StringTokenizer(value.Substring("signal access=denied".Length));
                            var hostname = broken.GetToken(':');
                            var port = broken.TryGetNumber();
                            var username = broken.GetReminder();
                            return string.Format("Ошибка доступа пользователя {0} с адреса {1} по порту {2}", username, hostname, port);
                        }

                        // Drive-state keys carry a bit mask after '='. If splitting or parsing
                        // fails, the mask stays -1, which has every bit set. For example,
                        // 'recorder.storage.enabled=5' gives mask 5 (bits 0 and 2).
                        var isEnabledCmd = value.StartsWith("recorder.storage.enabled");
                        var isSmartCmd = value.StartsWith("recorder.storage.smart");
                        if (isEnabledCmd || isSmartCmd)
                        {
                            int bitMask = -1;
                            try
                            {
                                value = value.Split('=')[1];

                                bitMask = int.Parse(value);
                            }
                            catch { }
                            if (isEnabledCmd)
                            {
                                return построитьОписаниеРаботоспособностиВинтов(bitMask);
                            }
                            // In the SMART text, the server is named by the ToString of the сервер
                            // parameter.
                            return построитьОписаниеSMART(bitMask, ((Object)сервер).ToString());
                        }

                        // This check must come before the generic 'server' branch below, which
                        // also matches these keys. The regex captures the zero-based disk index
                        // and the command word, and the index is shown one-based; for example,
                        // 'server.disk.[0].umount' gives 'Команда на отключение диска №1'. Command
                        // words other than mount and umount appear verbatim, and a key the regex
                        // does not match is returned as is.
                        if (value.StartsWith("server.disk"))
                        {
                            var index = "index";
                            var cmd = "cmd";
                            var r = new System.Text.RegularExpressions.Regex(@"server\.disk\.\[(?<" + index + @">\d+)\]\.(?<" + cmd + @">\w+)");
                            var m = r.Match(value);
                            if (m.Success)
                            {
                                string strCommand = m.Groups[cmd].Value;
                                string strIndex = m.Groups[index].Value;
                                int indexDev;
                                if (int.TryParse(strIndex, out indexDev))
                                {
                                    strIndex = (++indexDev).ToString();
                                }
                                var isMountCmd = strCommand == "mount";
                                var isUmountCmd = strCommand == "umount";
                                string descr = isMountCmd ? "подключение" : isUmountCmd ? "отключение" : strCommand;
                                return "Команда на " + descr + " диска №" + strIndex;
                            }
                            return value;
                        }

                        // From here on, value is a settings key. strIpCam starts as the Onvif
                        // wording if 'onvif' appears anywhere in the key, otherwise as the
                        // settings-change wording. Each branch then appends the object, or
                        // replaces the whole text for some server keys.
                        var cmdIpCam = value.Contains("onvif");
                        var strIpCam = cmdIpCam ? "Onvif-управление " : "Изменение настроек ";
                        if (value.StartsWith("video.input"))
                        {
                            // Keys ending in cellno or archcellno are described as the local
                            // workplace rather than a camera.
                            if (value.EndsWith("cellno") || value.EndsWith("archcellno"))
                            {
                                strIpCam += " локального места";
                            }
                            else
                            {
                                // Keys ending in 'enabled' or 'disabled' replace the prefix with
                                // switch-on or switch-off wording. The noun form that follows
                                // depends on whether 'onvif' was seen.
                                if (value.EndsWith("enabled"))
                                {
                                    strIpCam = "Включение ";
                                }
                                else if (value.EndsWith("disabled"))
                                {
                                    strIpCam = "Выключение ";
                                }
                                strIpCam += cmdIpCam ? "камерой " : "камеры ";
                                try
                                {
                                    // Extracts the ordinal, e.g. 'video.input.[3].enabled' gives
                                    // '3'. If no ']' follows, Substring throws, the catch swallows
                                    // the exception, and the partly stripped text is later shown
                                    // in brackets.
                                    value = value.Replace("video.input.[", "");
                                    value = value.Substring(0, value.IndexOf(']'));
                                }
                                catch { }
                                strIpCam += построитьНазваниеКамеры(value);
                            }
                        }
                        else if (value.StartsWith("video.out") || value.StartsWith("video.archout"))
                        {
                            strIpCam += " локального места";
                        }
                        else if (value.StartsWith("audio.input"))
                        {
                            // Uses the same ordinal extraction as for cameras, but resolves
                            // against the audio device list. Any failure leaves ai null, and the
                            // raw text is shown in brackets.
                            strIpCam += "звука ";
                            Imp.IАудиоустройство ai = null;
                            try
                            {
                                value = value.Replace("audio.input.[", "");
                                value = value.Substring(0, value.IndexOf(']'));
                                ai = найтиЗвук(int.Parse(value));

                            }
                            catch { }
                            strIpCam += ai == null ? "[" + value + "]" : "\"" + ai.ToString() + "\"";

                        }
                        else if (value.StartsWith("server"))
                        {
                            // Skips 'server' plus the one separator character after it, e.g.
                            // 'server.timeoffset=…' gives 'timeoffset=…'. A bare 'server' or
                            // 'server.' falls to the generic server wording.
                            if (value.Length > "server".Length + 1)
                            {
                                var allIfSrv = value.Substring("server".Length + 1);

                                if (allIfSrv.StartsWith("access"))
                                {
                                    strIpCam = "Изменение прав доступа к серверу";
                                }
                                else if (allIfSrv.StartsWith("timeoffset"))
                                {
                                    // Time-offset keys are rendered with the size and direction of
                                    // the shift.
                                    strIpCam = parseTimeoffsets(allIfSrv);
                                }
                                else if (allIfSrv.StartsWith("timezone"))
                                {
                                    strIpCam = "Изменение временных зон сервера";
                                }
                                else if (allIfSrv.StartsWith("alarmsound"))
                                {
                                    strIpCam += " локального места";
                                }
                                else if (allIfSrv.StartsWith("ip"))
                                {
                                    strIpCam = "Изменение сетевых настроек сервера";
                                }
                                else if (allIfSrv.StartsWith("ptz"))
                                {
                                    strIpCam += " COM-порта";
                                }
                                else
                                {
                                    strIpCam += "сервера";
                                }
                            }
                            else
                            {
                                strIpCam += "сервера";
                            }
                        }
                        else if (value.StartsWith("security.user"))
                        {
                            // Each user of the parameter server is asked whether it recognises the
                            // key, with an empty second argument. The first match is named in
                            // quotes; if none matches, '[?]' is shown.
                            strIpCam += "пользователя ";
                            bool find = false;
                            foreach (Пользователь pms in сервер.Пользователи)
                            {
                                if (pms.опознатьНастройку(value, ""))
                                {
                                    strIpCam += "\"" + pms.ToString() + "\"";
                                    find = true;
                                    break;
                                }
                            }
                            if (!find)
                            {
                                strIpCam += "[?]";
                            }
                        }
                        else if (value.StartsWith("hw."))
                        {
                            // Appending '.' makes this an exact comparison with 'hw.contacts'.
                            // Longer contact keys fall through to the generic I/O wording.
                            if ((value + ".") == "hw.contacts.")
                            {
                                strIpCam += "тревожных входов";
                            }
                            else if (value.StartsWith(hw_com1_))
                            {
                                strIpCam += "устройства ";
                                // This test reads the сервер parameter, while найтиКонтроллёр
                                // searches the inherited member. Without I/O devices, no
                                // controller name is added, so the text ends with 'устройства '.
                                if (сервер.IODevices != null)
                                {
                                    string strCntrl = value.Replace(hw_com1_, ""); Hardware.IКонтроллёр cntrl = null;
                                    try
                                    {
                                        strCntrl = strCntrl.Replace("[", "");
                                        strCntrl = strCntrl.Substring(0, strCntrl.IndexOf(']'));
                                        cntrl = найтиКонтроллёр(int.Parse(strCntrl));
                                    }
                                    catch { }
                                    strIpCam += cntrl == null ? "[" + strCntrl + "]" : "\"" + cntrl.ToString() + "\"";
                                }
                            }
                            else strIpCam += "\"Ввод/Вывод\"";
                        }
                        else
                        {
                            // Keys with no known prefix still produce a description, ending in
                            // '[неизвестное устройство]'.
                            strIpCam += "[неизвестное устройство]";
                        }
                        return strIpCam;
                    }
                case 8:
                    {
                        return "Выход";
                    }
                case 7:
                    {
                        return "Вход";
                    }
                case 9:
                    {
                        return "Перезапуск";
                    }
                case 26:
                    {
                        return "Сохранение буферов записи";
                    }
                case 22:
                case 23:
                    // Switching events name the controller from a 'hw.com1.[n]' argument, using
                    // the same extraction as the settings branch. Any other argument gives the
                    // unknown-device text.
                    if (value.StartsWith(hw_com1_))
                    {
                        string strCntrl = value.Replace(hw_com1_, ""); Hardware.IКонтроллёр cntrl = null;
                        try
                        {
                            strCntrl = strCntrl.Replace("[", "");
                            strCntrl = strCntrl.Substring(0, strCntrl.IndexOf(']'));
                            cntrl = найтиКонтроллёр(int.Parse(strCntrl));
                        }
                        catch { }
                        return "Переключения на устройстве \"" + (cntrl == null ? "[" + strCntrl + "]" : cntrl.ToString()) + "\"";
                    }
                    return "Переключения на [неизвестное устройство]";
                case 21:
                    // The event name is the argument with every occurrence of 'event.' removed.
                    return "Выполнение события \"" + parseEvent(value) + "\"";
                default:
                    // Remaining codes print the enum member name if МножествоКомманд defines that
                    // value, and a generic unknown-command text otherwise.
                    return Enum.IsDefined(typeof(МножествоКомманд), command) ? @"Команда " + (МножествоКомманд)command : "Неизвестная команда";
            }
        }

        /// <summary>
        /// Searches s for both offsets, then shows their difference in seconds as a TimeSpan with a
        /// direction. For example, 'timeoffset=3600 oldtimeoffset=0' gives '… на 01:00:00 вперёд.'.
        /// If either number is missing, only the generic text is returned. Equal offsets yield a
        /// zero span marked 'назад'.
        /// </summary>
        private string parseTimeoffsets(string s)
        {
            var retval = "Изменение времени сервера";
            var reg = new System.Text.RegularExpressions.Regex(@"timeoffset=(?<timeoffset>-?\d+) oldtimeoffset=(?<oldtimeoffset>-?\d+)");
            var match = reg.Match(s);
            int timeoffset, oldTimeoffset;
            if (
                match.Success &&
                int.TryParse(match.Groups["timeoffset"].Value, out timeoffset) &&
                int.TryParse( match.Groups["oldtimeoffset"].Value, out oldTimeoffset) 
            )
            {
                var isPositive = timeoffset > oldTimeoffset;
                var diff = Math.Abs(timeoffset - oldTimeoffset);
                retval += " на " + TimeSpan.FromSeconds(diff) + (isPositive ? " вперёд." : " назад.");
            }
            return retval;
        }

        private string parseEvent(string value)
        {
            return value.Replace("event.", "");
        }

        /// <summary>
        /// Linear search by ordinal over the inherited server's controllers. It returns the first
        /// match, or null when the server has no I/O devices or nothing matches. Callers wrap it in
        /// a try and fall back to the bracketed index.
        /// </summary>
        private Hardware.IКонтроллёр найтиКонтроллёр(int no)
        {
            if (сервер.IODevices == null) return null;
            foreach (Hardware.IКонтроллёр c in сервер.IODevices.Контроллёры)
            {
                if (c.ПорядковыйНомер == no)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search by ordinal over the inherited server's audio devices; returns the first
        /// match or null.
        /// </summary>
        private IАудиоустройство найтиЗвук(int no)
        {
            foreach (IАудиоустройство av in сервер.Аудиоустройства)
            {
                if (av.ПорядковыйНомер == no)
                {
                    return av;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search by ordinal over the inherited server's video inputs; returns the first
        /// match or null.
        /// </summary>
        private IВидеовход найтиКамеру(int no)
        {
            foreach (IВидеовход cam in сервер.Видеоустройства)
            {
                if (cam.ПорядковыйНомер == no)
                {
                    return cam;
                }
            }
            return null;
        }

        /// <summary>
        /// value holds a start time index, an end time index and a result, separated by spaces. The
        /// time indices are converted with ВремяConverter and printed as dd/MM/yyyy HH:mm:ss. Each
        /// part sits in its own try, so a bad or missing part is simply omitted. A result above 0
        /// reads 'завершено успешно'; otherwise it reads 'с ошибкой'.
        /// </summary>
        private String построитьОписаниеСобытияСменногоУстройства(string value, byte command)
        {
            string[] r = value.Split(new Char[] { ' ' }, 3);
            string s = command == 29 ? "Копирование" : "Удаление";
            s += " записей";
            try { s = s + " c " + ВремяConverter.timeIndex2time(int.Parse(r[0])).ToString("dd/MM/yyyy HH:mm:ss") + 
                    " по " + ВремяConverter.timeIndex2time(int.Parse(r[1])).ToString("dd/MM/yyyy HH:mm:ss"); }
            catch { }
            try { s = s + " завершено " + (int.Parse(r[2]) > 0 ? "успешно" : "с ошибкой"); }
            catch { }
            return s + ".";
        }

        /// <summary>
        /// A first field above 0 means mount, and a third field above 0 adds the error mark; the
        /// second field is not read. Unparsable fields default to unmount without error. For
        /// example, '1 0 0' gives 'Подключение сменного носителя.'.
        /// </summary>
        private String построитьОписаниеСобытияMount(string value)
        {
            var arr = value.Split(new Char[] { ' ' }, 3);
            var isMount = false;
            var isError = false;
            try
            {
                isMount = int.Parse(arr[0]) > 0;
            }
            catch { }
            try
            {
                isError = int.Parse(arr[2]) > 0;
            }
            catch { }
            var s = (isMount ? "Подключение" : "Отключение") + " сменного носителя";
            s += isError ? ": ошибка" : "";
            return s + ".";
        }

        /// <summary>
        /// The argument has the form 'signal ipcam=&lt;index&gt; &lt;state&gt;'. The index runs up
        /// to the first space, and the rest is the state. connect and disconnect name the camera.
        /// For IPCAM_ERROR, the text after the error word and one separator goes to the error
        /// formatter. Any other state yields an empty string.
        /// </summary>
        private String построитьОписаниеСобытияIPКамеры(string value)
        {
            var param = value.Substring("signal ipcam=".Length);
            param = param.Substring(0, param.IndexOf(' '));
            value = value.Substring("signal ipcam=".Length + param.Length + 1);

            var result = string.Empty;
            if (value == "connect")
            {
                result += "Установлено соединение с IP-камерой " + построитьНазваниеКамеры(param);
            }
            else if (value == "disconnect")
            {
                result += "Потеряно соединение с IP-камерой " + построитьНазваниеКамеры(param);
            }
            else if (value.StartsWith("IPCAM_ERROR"))
            {
                result += построитьОписание_IPCAM_ERROR(
                    value.Substring("IPCAM_ERROR".Length + 1),
                    построитьНазваниеКамеры(param),
                    ((Object)сервер).ToString());
            }
            return result;
        }

        /// <summary>
        /// value has the form '&lt;host&gt;:&lt;port&gt;:&lt;stream&gt; &lt;error&gt; [details…]'.
        /// The template keeps a {0} slot that is filled with the error text at the end. When the
        /// first token contains ':', host and port are added in parentheses. The stream number,
        /// cast to IPCamMediaType, is appended; with addSubstreamDescription it becomes an 'Ошибка
        /// …:' prefix instead. The catch skips a missing or unparsable stream field.
        /// </summary>
        public static string построитьОписание_IPCAM_ERROR(string value, string названиеКамеры, string названиеСервера, Boolean addSubstreamDescription=false)
        {
            var ipCamError = string.Empty;
            var txt4IPCAM_ERROR = "{0} на IP-камере " + Helpers.prepareToFormat(названиеКамеры) + " на сервере " + Helpers.prepareToFormat(названиеСервера); ;
            var splitValue = value.Split(' ');
            if (splitValue.Length > 0)
            {
                var хост_порт_подпоток = splitValue[0].Split(':');
                if (хост_порт_подпоток.Length > 1)
                {
                    txt4IPCAM_ERROR += " (" + хост_порт_подпоток[0] + " : " + хост_порт_подпоток[1];
                }
                try
                {
                    var mediaType = (IPCamMediaType)int.Parse(хост_порт_подпоток[2]);
                    if (addSubstreamDescription)
                    {
                        // Any media type other than audio or video2 is described as the detector
                        // stream.
                        var подпоток = mediaType == IPCamMediaType.audio ? "аудио потока" : (mediaType == IPCamMediaType.video2 ? "второго видео потока" : "потока детектора");
                        txt4IPCAM_ERROR = "Ошибка " + подпоток + ": " + txt4IPCAM_ERROR;
                    }
                    else
                    {
                        txt4IPCAM_ERROR += " " + mediaType;
                    }
                }
                catch { }
                txt4IPCAM_ERROR += ")";
            }
            if (splitValue.Length > 1)
            {
                // TimeOut, JPG_Length_out_of_range, HTML_RESPONSE_ERROR and PTZ return directly.
                // The other error words set ipCamError and share the format call after the chain.
                // With no error token at all, {0} is filled with an empty string.
                if (splitValue[1] == "TimeOut")
                {
                    ipCamError = "Истёк таймаут.";
                    if (splitValue.Length > 2)
                    {
                        ipCamError += " (время ожидания " + splitValue[2] + " сек.)";
                    }
                    return string.Format(txt4IPCAM_ERROR, ipCamError);
                }
                else if (splitValue[1] == "JPG_Length_out_of_range")
                {
                    int размер = 0;
                    if (splitValue.Length > 2)
                    {
                        try { размер = int.Parse(splitValue[2]); }
                        catch { }
                    }
                    ipCamError = "Слишком большой размер кадра";
                    // Size is shown in whole kilobytes by integer division, e.g. 150000 bytes
                    // gives 146 Кбайт. A size of 0 or an unparsable size is omitted.
                    if (размер > 0) { ipCamError += " (" + (размер / 1024).ToString() + " Кбайт)"; }
                    return string.Format(txt4IPCAM_ERROR, ipCamError);
                }
                else if (splitValue[1] == "HTML_RESPONSE_ERROR")
                {
                    ipCamError = HtmErrorCodeToMessage(splitValue[2], "Ошибка в HTML-ответе: ");
                    return string.Format(txt4IPCAM_ERROR, ipCamError);
                }
                else if (splitValue[1] == "PTZ")
                {
                    // With at least five tokens, the fifth is treated as an HTTP status code.
                    // Shorter PTZ reports show the raw tokens from the error word onward, joined
                    // by spaces.
                    if (splitValue.Length > 4)
                    {
                        ipCamError = HtmErrorCodeToMessage(splitValue[4], "Ошибка при управлении: ");
                    }
                    else
                    {
                        ipCamError = splitValue.Skip(1).Aggregate(( acc, item) => acc + " " + item);
                    }
                    return string.Format(txt4IPCAM_ERROR, ipCamError);
                }
                else if (splitValue[1] == "Socket_creation")
                {
                    ipCamError = "Ошибка создания сокета";
                }
                else if (splitValue[1] == "Connection_failed")
                {
                    ipCamError = "Не удалось подключиться";
                }
                else if (splitValue[1] == "HDR_overflow")
                {
                    ipCamError = "Неверный формат ответа с камеры (header overflow)";
                }
                else if (splitValue[1] == "FIND_BOUNDARY_out_of_range")
                {
                    ipCamError = "Неверный формат ответа с камеры (FIND_BOUNDARY_OUT_OF_RANGE)";
                }
                else if (splitValue[1] == "FIND_BOUNDARY_not_found")
                {
                    ipCamError = "Неверный формат ответа с камеры (FIND_BOUNDARY_NOT_FOUND)";
                }
                else if (splitValue[1] == "READ_CONTENT_LENGTH_out_of_range")
                {
                    ipCamError = "Неверный формат ответа с камеры (READ_CONTENT_LENGTH_OUT_OF_RANGE)";
                }
                else if (splitValue[1] == "media_type_unknown")
                {
                    ipCamError = "Неизвестный тип данных";
                }
                else
                {
                    // For an unrecognised error word, the whole raw value fills the slot.
                    ipCamError = value;
                }
            }
            txt4IPCAM_ERROR = string.Format(txt4IPCAM_ERROR, ipCamError);
            return txt4IPCAM_ERROR;
        }

        /// <summary>
        /// Appends the wording for an HTTP status code to the given prefix. Codes not in the table
        /// append ' Код ошибки &lt;code&gt;' instead, e.g. '418' gives '… Код ошибки 418'.
        /// </summary>
        private static string HtmErrorCodeToMessage(string errorCode, string описаниеОшибки)
        {
            switch (errorCode)
            {
                case "200": описаниеОшибки +="OK"; break;
                case "201": описаниеОшибки +="Created"; break;
                case "202": описаниеОшибки +="Accepted"; break;
                case "203": описаниеОшибки +="Non-Authoritative Information"; break;
                case "204": описаниеОшибки +="Нет содержимого"; break;// No Content
                case "205": описаниеОшибки +="Reset Content"; break;
                case "206": описаниеОшибки +="Partial Content"; break;
                case "300": описаниеОшибки +="Multiple Choices"; break;
                case "301": описаниеОшибки +="Moved Permanently"; break;
                case "302": описаниеОшибки +="Found"; break;
                case "303": описаниеОшибки +="See Other"; break;
                case "304": описаниеОшибки +="Not Modified"; break;
                case "305": описаниеОшибки +="Use Proxy"; break;
                case "307": описаниеОшибки +="Temporary Redirect"; break;
                case "400": описаниеОшибки +="Некорректный запрос"; break;
                case "401": описаниеОшибки +="В доступе отказано. Нет авторизации."; break;
                case "402": описаниеОшибки +="Требуется оплата"; break;
                case "403": описаниеОшибки +="Доступ запрещен"; break;
                case "404": описаниеОшибки +="Неверный URL"; break;
                case "405": описаниеОшибки +="Недопустимый метод"; break;
                case "406": описаниеОшибки +="Неприемлемый запрос"; break;
                case "407": описаниеОшибки +="Необходима регистрация на Proxy-сервере"; break;
                case "408": описаниеОшибки +="Время обработки запроса истекло"; break;
                case "409": описаниеОшибки +="Конфликт"; break;
                case "410": описаниеОшибки +="Ресурса больше нет"; break;
                case "411": описаниеОшибки +="Необходимо указать длину"; break;
                case "412": описаниеОшибки +="Не выполнено предварительное условие"; break;
                case "413": описаниеОшибки +="Запрашиваемый элемент слишком велик"; break;
                case "414": описаниеОшибки +="Идентификатор ресурса в запросе слишком длинный"; break;
                case "415": описаниеОшибки +="Неподдерживаемый тип устройства"; break;
                case "500": описаниеОшибки +="Внутренняя ошибка сервера"; break;
                case "501": описаниеОшибки +="Невыполнимо"; break;
                case "502": описаниеОшибки +="Дефект шлюза"; break;
                case "503": описаниеОшибки +="Служба недоступна"; break;
                case "504": описаниеОшибки +="Время прохождения через шлюз истекло"; break;
                case "505": описаниеОшибки +="Неподдерживаемая версия HTTP"; break;
                default:
                    описаниеОшибки += " Код ошибки " + errorCode;
                    break;
            }
            return описаниеОшибки;
        }

        /// <summary>
        /// Turns a camera ordinal string into the quoted camera name. Unparsable or negative input,
        /// or a missing camera, gives the raw string in brackets, e.g. 'x' gives '[x]'.
        /// </summary>
        private String построитьНазваниеКамеры(string indexStr)
        {
            int no = -1;
            try { no = int.Parse(indexStr); }
            catch { }
            IВидеовход вх = no < 0 ? null : найтиКамеру(no);
            return вх != null ? "\"" + вх.ToString() + "\"" : "[" + indexStr + "]";
        }

        /// <summary>
        /// Lists the SATA drives whose bits are set, trims the trailing ', ', and reports 'нет'
        /// when none are set. A null server name omits the server part. For example, mask 6 on
        /// server S gives '… на сервере "S". Носители со сбоями: SATA1, SATA2'.
        /// </summary>
        public static String построитьОписаниеSMART(int маскаВинтов, string названиеСервера)
        {
            String messageArgs = String.Empty;
            messageArgs += расписатьРабочиеSATA(маскаВинтов);
            string messageArgs4 = "Предупреждение системы SMART";
            if (названиеСервера != null)
            {
                messageArgs4 = messageArgs4 + " на сервере \"" + названиеСервера + "\"";
            }
            messageArgs4 = messageArgs4 + ". Носители со сбоями: " + (messageArgs != String.Empty ? messageArgs.TrimEnd(new Char[] { ',', ' ' }) : "нет");
            return messageArgs4;
        }

        /// <summary>
        /// Here the mask lists the working drives. The inherited server is cast to IСерверПлеера,
        /// and its Версия.SATA flag selects either 32-bit SATA naming or 4-bit IDE naming starting
        /// at bit 0.
        /// </summary>
        String построитьОписаниеРаботоспособностиВинтов(int маскаВинтов)
        {
            String messageArgs = String.Empty;

            if (((IСерверПлеера)сервер).Версия.SATA)
            {
                messageArgs += расписатьРабочиеSATA(маскаВинтов);
            }
            else
            {
                messageArgs += расписатьРабочиеIDE(0, маскаВинтов);
            }
            return "Потеря работоспособности носителя. Рабочие носители: " + (messageArgs != String.Empty ? messageArgs.TrimEnd(new Char[] { ',', ' ' }) : "нет");
        }

        /// <summary>
        /// Tests bits startBit through startBit+3 and names each set bit through
        /// HddHelper.GetIDEName, using its position 0–3 rather than the absolute bit. Each name is
        /// followed by ', ' for the caller to trim.
        /// </summary>
        private static String расписатьРабочиеIDE(int startBit, int маскаВинтов)
        {
            String messageArgs = String.Empty;

            for (int i = 0; i < 4; ++i)
            {
                int бит = 1 << (startBit + i);
                if ((маскаВинтов & бит) != 0)
                {
                    messageArgs = messageArgs + HddHelper.GetIDEName(i) + ", ";
                }
            }
            return messageArgs;
        }

        /// <summary>
        /// Tests all 32 bits and names bit i 'SATA&lt;i&gt;', e.g. mask 5 gives 'SATA0, SATA2, '. A
        /// mask of -1 lists SATA0 through SATA31.
        /// </summary>
        private static String расписатьРабочиеSATA(int маскаВинтов)
        {
            String messageArgs = String.Empty;

            for (int i = 0; i < 32; ++i)
            {
                int бит = 1 << i;
                if ((маскаВинтов & бит) != 0)
                {
                    messageArgs = messageArgs + "SATA" + i + ", ";
                }
            }
            return messageArgs;
        }
    }
}
