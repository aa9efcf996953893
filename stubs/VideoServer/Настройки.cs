// Stand-in of the video server: its settings tree, as the client reads and writes it (TControlClient:
// "get" with '*' and "[%i]" patterns, "set name=value", "unset", the "all" settings text that vi.SettingsParser reads).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VideoServer
{
    class Настройки
    {
        readonly object syncRoot = new object();
        readonly SortedDictionary<string, string> значения = new SortedDictionary<string, string>(StringComparer.Ordinal);

        /// <summary>Two cameras, one audio input (PRO: four, and the cameras on board type 1), the I/O contacts and one user.
        /// Text goes on the wire in Windows-1251; the client reads Cyrillic names from the "title1251" settings.</summary>
        public Настройки(string версия, string инн, string название, string адрес, int порт, string пользователь, bool pro)
        {
            Задать("server.video.version", "\"" + версия + "\"");
            Задать("server.inn", "\"" + инн + "\"");
            Задать("server.id", "\"" + инн + "\"");
            Задать("server.caption.text", "\"" + название + "\"");
            Задать("server.ip", "\"" + адрес + "\"");
            Задать("server.port", порт.ToString());
            Задать("server.timeoffset", "0");
            foreach (var права in new[] { "read", "write", "play", "ptz" })
                Задать("server.access." + права, "10");

            Задать("video.devices", "1");
            Задать("video.device.[0].enabled", "1");
            Задать("video.inputs", Сервер.ЧислоКамер.ToString());
            Задать("video.totalChannels", Сервер.ЧислоКамер.ToString());
            Задать("video.ipcams", "0");
            for (int i = 0; i < Сервер.ЧислоКамер; i++)
            {
                string камера = "video.input.[" + i + "].";
                Задать(камера + "enabled", "1");
                Задать(камера + "device", "0");
                Задать(камера + "source", i.ToString());
                Задать(камера + "caption.text", "\"Camera " + (i + 1) + "\"");
                Задать(камера + "title1251", "\"Камера " + (i + 1) + "\"");
                Задать(камера + "brightness", "128");
                Задать(камера + "contrast", "128");
                if (pro)
                    Задать(камера + "type", "1"); // a PRO-25 board's input (PRO.cs)
                Задать(камера + "saturation", "128");
                foreach (var права in new[] { "read", "write", "play", "ptz" })
                    Задать(камера + "access." + права, "10");
            }

            Задать("audio.devices", "1");
            Задать("audio.device.[0].enabled", "1");
            int звуков = pro ? Сервер.ЗвуковPRO : 1;
            Задать("audio.inputs", звуков.ToString());
            for (int i = 0; i < звуков; i++)
            {
                string звук = "audio.input.[" + i + "].";
                Задать(звук + "enabled", "1");
                Задать(звук + "device", "0");
                Задать(звук + "caption.text", "\"Microphone " + (i + 1) + "\"");
                Задать(звук + "title1251", "\"Микрофон " + (i + 1) + "\"");
                Задать(звук + "volume", "100");
                foreach (var права in new[] { "read", "write", "play" })
                    Задать(звук + "access." + права, "10");
            }

            Задать("hw.contacts.enabled", "1");
            Задать("hw.contacts.numPins", "2");
            Задать("hw.contacts.access.read", "10");
            for (int i = 0; i < 2; i++)
            {
                Задать("hw.contacts.[" + i + "].caption", "\"Input " + (i + 1) + "\"");
                Задать("hw.contacts.[" + i + "].msg_on", "\"Input " + (i + 1) + " closed\"");
                Задать("hw.contacts.[" + i + "].msg_off", "\"Input " + (i + 1) + " open\"");
            }

            Задать("recorder.storage.enabled", "1");
            Задать("security.users", "1");
            Задать("security.user.[0].login", "\"" + пользователь + "\"");
            Задать("security.user.[0].enabled", "1");
            Задать("security.user.[0].accesslevel", "101");
            Диски.Задать(this);
        }

        public void Задать(string имя, string значение)
        {
            lock (syncRoot)
                значения[имя] = значение;
        }

        public void Стереть(string шаблон)
        {
            lock (syncRoot)
                foreach (var имя in значения.Keys.Where(k => Подходит(шаблон, k)).ToList())
                    значения.Remove(имя);
        }

        public string this[string имя]
        {
            get
            {
                lock (syncRoot)
                {
                    string v;
                    return значения.TryGetValue(имя, out v) ? v : null;
                }
            }
        }

        /// <summary>The settings a "get" names: one name, or a pattern whose "*" and "[%i]" stand for one part.</summary>
        public List<KeyValuePair<string, string>> Найти(string шаблон)
        {
            lock (syncRoot)
                return значения.Where(p => Подходит(шаблон, p.Key)).ToList();
        }

        static bool Подходит(string шаблон, string имя)
        {
            if (шаблон.IndexOf('*') < 0 && шаблон.IndexOf('%') < 0)
                return шаблон == имя;
            var части = шаблон.Split('.');
            var частиИмени = имя.Split('.');
            if (части.Length != частиИмени.Length)
                return false;
            for (int i = 0; i < части.Length; i++)
            {
                if (части[i] == "*")
                    continue;
                if (части[i] == "[%i]" && частиИмени[i].StartsWith("["))
                    continue;
                if (части[i] != частиИмени[i])
                    return false;
            }
            return true;
        }

        /// <summary>The "all" settings text: one element a name part, "[N]" for an index, "name=value" for a value
        /// (the form vi.SettingsParser turns back into names and values), each tag on a line of its own.</summary>
        public string ВсеНастройки()
        {
            var текст = new StringBuilder();
            lock (syncRoot)
                foreach (var p in значения)
                {
                    var части = p.Key.Split('.');
                    for (int i = 0; i < части.Length - 1; i++)
                        текст.Append('<').Append(части[i]).Append(">\r\n");
                    текст.Append('<').Append(части[части.Length - 1]).Append('=').Append(ВКавычках(p.Value)).Append("/>\r\n");
                    for (int i = части.Length - 2; i >= 0; i--)
                        текст.Append("</").Append(части[i]).Append(">\r\n");
                }
            return текст.ToString();
        }

        static string ВКавычках(string значение)
        {
            int число;
            if (значение.StartsWith("\"") || int.TryParse(значение, out число))
                return значение;
            return "\"" + значение + "\"";
        }
    }
}
