/*
 * Decides, key by key, which configuration settings are carried over when a configuration is
 * copied, using the flags and the camera and audio selection arrays of the Параметры object given
 * to the constructor. Every decision goes through one private chain of prefix, suffix and
 * exact-name tests in which the first match wins. The two public entry points differ only in that
 * the write check also drops a further set of service keys. Camera and audio keys carry an input
 * number parsed from their text, and that number picks an entry of the matching selection array.
 */
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Логика.ИпортЭкспортКонфигурации
{
	[System.ComponentModel.TypeConverter(typeof(СложныйОбъектConverter))]
	public class ФильтрНастроек
	{
        /// <summary>
        /// Key prefixes shared by number parsing and the detector tests; the input number follows
        /// directly after the opening bracket.
        /// </summary>
        public const string AUDIO_INPUT__ = "audio.input.[";
        public const string VIDEO_INPUT__ = "video.input.[";
		/// <summary>
		/// Holds the copy flags and the КопируемыеКамеры and КопируемыеЗвуки selection arrays read
		/// by every check.
		/// </summary>
		Параметры	параметры;

		public ФильтрНастроек(Параметры параметры)
		{
			this.параметры = параметры;
		}

		public bool камераДолжнаБытьСкопирована(int номерКамеры)
		{
			// Indices outside the array, including the -1 left by a failed parse, count as not
			// selected instead of throwing.
			return номерКамеры >= 0
				&& номерКамеры < параметры.КопируемыеКамеры.Length
				&& параметры.КопируемыеКамеры[номерКамеры];
		}

		public bool звукДолжнБытьСкопирован(int номерЗвука)
		{
			return номерЗвука >= 0
				&& номерЗвука < параметры.КопируемыеЗвуки.Length
				&& параметры.КопируемыеЗвуки[номерЗвука];
		}

		public bool настройкаПроходитДляСохранения(string настройка)
		{
			return настройкаПроходит(настройка);
		}

		/// <summary>
		/// Same test as for saving, plus rejection of keys matched by
		/// этоСлужебнаяИнформацияНеМожетСохраняться, such as video.totalChannels.
		/// </summary>
		public bool настройкаПроходитДляЗаписи(string настройка)
		{
			if (!настройкаПроходит(настройка))
			{
				return false;
			}

			return !этоСлужебнаяИнформацияНеМожетСохраняться(настройка);
		}

		/// <summary>
		/// Order matters because the first matching test decides. For example, server.currenttz is
		/// caught as a time setting before the service-info test. A key ending in cam_password
		/// follows КопироватьПароли even under video.input.[n] for an unselected camera, because
		/// the password test comes before the camera test.
		/// </summary>
		private bool настройкаПроходит(string настройка)
		{
			if (этоСетеваяНастройка(настройка))
			{
				return false;
			}

			if (этоВременнАяНастройка(настройка))
			{
				return false;
			}

			if (этоИдентификационнаяНастройка(настройка))
			{
				return false;
			}

			if (этоНастройкаБезопасности(настройка))
			{
				return false;
			}

			if (этоПарольКамеры(настройка))
			{
				return параметры.КопироватьПароли;
			}

			if (этоНастройкаВинтов(настройка))
			{
				return false;
			}

			if (этоСлужебнаяИнформация(настройка))
			{
				return false;
			}

			if (этоРегистрационнаяИнформация(настройка))
			{
				return параметры.КопироватьРегистрационнуюИнформацию;
			}

			if (этоНастройкаСервера(настройка))
			{
				if (!параметры.КопироватьНастройкиСервера)
				{
					return false;
				}

				// A server key passes when server copying is on, except that a caption or
				// title1251 key also needs КопироватьИмена.
				return !этоНастройкаНазвания(настройка) || параметры.КопироватьИмена;
			}

			if (этоНастройкаВводаВывода(настройка))
			{
				if (!параметры.КопироватьНастройкиУстройствВводаВывода)
				{
					return false;
				}

				return !этоНастройкаНазвания(настройка) || параметры.КопироватьИмена;
			}

			int номерКамеры;
			if (этоНастройкаКамеры(настройка, out номерКамеры))
			{
				// это настройки монитора видеоустройства камера['....']
				if (этоНастройкаМонитораСервера(настройка))
				{
					// Cell-number keys follow the server flag and are kept even when their camera
					// is not selected, since this test precedes the selection check.
					return параметры.КопироватьНастройкиСервера;
				}

				if (!камераДолжнаБытьСкопирована(номерКамеры))
				{
					return false;
				}

				// Zones are tested before sensitivity, so a key that matches both follows
				// КопироватьЗоныДетекторов.
				if (этоЗоныДетектора(настройка))
				{
					return параметры.КопироватьЗоныДетекторов;
				}

				if (этоЧувствительностьДетектора(настройка))
				{
					return параметры.КопироватьЧувствительностьДетекторов;
				}

				return !этоНастройкаНазвания(настройка) || параметры.КопироватьИмена;
			}

			int номерЗвука;
			if (этоНастройкаЗвука(настройка, out номерЗвука))
			{
				if (!звукДолжнБытьСкопирован(номерЗвука))
				{
					return false;
				}

				return !этоНастройкаНазвания(настройка) || параметры.КопироватьИмена;
			}

			// Any key not matched above passes, unless it is a name key and names are excluded.
			return !этоНастройкаНазвания(настройка) || параметры.КопироватьИмена;
		}

		bool этоНастройкаСервера(string настройка)
		{
			// video.out and video.archout count as server settings despite their video prefix.
			return настройка.StartsWith("server")
				|| настройка == "video.out"
				|| настройка == "video.archout";
		}

		bool этоНастройкаВводаВывода(string настройка)
		{
			return настройка.StartsWith("hw");
		}

		bool этоНастройкаНазвания(string настройка)
		{
			return настройка.EndsWith("caption")
				|| настройка.EndsWith("caption.text")
				|| настройка == "title1251";
		}

		static bool этоНастройкаИсточника(string настройка,
			string строкаИсточника, out int номерИсточника)
		{
			// Preset to -1, so every false return leaves an impossible index.
			номерИсточника = -1;
			if (!настройка.StartsWith(строкаИсточника))
			{
				return false;
			}

			string стрНомерНастройки = string.Empty;
			// Collects the digits right after the prefix. For video.input.[12].caption, the loop
			// stops at ']' and yields 12.
			for (int индИмени = строкаИсточника.Length;
				 индИмени < настройка.Length; индИмени++)
			{
				var ch = настройка[индИмени];
				if (!(char.IsNumber(ch)))
				{
					break;
				}
				стрНомерНастройки += ch.ToString();
			}
			// No digits leave an empty string, and a long digit run overflows int. Either case
			// makes int.Parse throw, so the key is not treated as a source key.
			try
			{
				номерИсточника = int.Parse(стрНомерНастройки);
			}
			catch (System.Exception)
			{
                return false;
            }
			return true;
		}

		bool этоНастройкаЗвука(string настройка,
			out int номерЗвука)
		{
			return этоНастройкаИсточника(настройка, AUDIO_INPUT__, out номерЗвука);
		}

		public static bool этоНастройкаКамеры(string настройка,
			out int номерКамеры)
		{
			return этоНастройкаИсточника(настройка, VIDEO_INPUT__, out номерКамеры);
		}

		bool этоЗоныДетектора(string настройка)
		{
			if (!настройка.StartsWith(VIDEO_INPUT__))
			{
				return false;
			}

			// The search starts after the prefix, so the words must occur in the key's tail. A
			// zone key must contain detector and row and end with ].
			if (настройка.IndexOf("detector", VIDEO_INPUT__.Length) < 0)
			{
				return false;
			}

			if (настройка.IndexOf("row", VIDEO_INPUT__.Length) < 0)
			{
				return false;
			}
			return настройка.EndsWith("]");
		}

		bool этоЧувствительностьДетектора(string настройка)
		{
			if (!настройка.StartsWith(VIDEO_INPUT__))
			{
				return false;
			}

			if (настройка.IndexOf("detector", VIDEO_INPUT__.Length) < 0)
			{
				return false;
			}

			return настройка.IndexOf("diff", VIDEO_INPUT__.Length) > 0;
		}

		bool этоНастройкаМонитораСервера(string настройка)
		{
			return настройка.EndsWith(".cellno")
				|| настройка.EndsWith(".archcellno");
		}

		bool этоРегистрационнаяИнформация(string настройка)
		{
			return настройка.EndsWith("rkey")
				|| настройка.EndsWith("rval");
		}

		/// <summary>
		/// Used only by the write check, so keys matched here can still pass
		/// настройкаПроходитДляСохранения.
		/// </summary>
		bool этоСлужебнаяИнформацияНеМожетСохраняться(string настройка)
		{
			return настройка == "video.totalChannels"
				|| настройка == "server.DHinvC"
				|| настройка == "video.devices"
				|| настройка == "video.ipcams"
				|| настройка == "video.inputs"
				|| настройка == "audio.inputs"
				|| настройка.EndsWith("isCX")
				|| настройка == "server.d7"
				|| настройка == "server.isDH"
				|| настройка == "server.sticker"
				|| настройка.EndsWith("version")
				|| настройка.EndsWith("HddHotSwap")
				|| (настройка.StartsWith("video.input")
						&& настройка.EndsWith("device"));
		}

		bool этоСлужебнаяИнформация(string настройка)
		{
			// Input device and source keys are rejected here, before the camera and audio
			// branches, so they never depend on the selection arrays.
			return настройка.EndsWith("speed")
				|| настройка == "server.currenttz"
				|| настройка.StartsWith("server.service")
				|| настройка == "server.savetime"
				|| настройка.EndsWith("checkver")
				|| настройка == "server.registrypath"
				|| настройка == "server.rtcprevday"
				|| настройка == "server.rtcdays"
				|| настройка == "server.rtcprevstamp"
				|| настройка == "server.sysprevstamp"
				|| настройка.StartsWith("video.device.")
				|| настройка.StartsWith("audio.device.")
				|| настройка.StartsWith("video.mode")
				|| (настройка.StartsWith("video.input")
						&& настройка.EndsWith("source"))
				|| (настройка.StartsWith("audio.input")
						&& (   настройка.EndsWith("device")
							|| настройка.EndsWith("source")
							)
					)
				;
		}

		bool этоНастройкаВинтов(string настройка)
		{
			return настройка.StartsWith("recorder");
		}

		bool этоНастройкаБезопасности(string настройка)
		{
			return настройка.StartsWith("security");
		}

		bool этоПарольКамеры(string настройка)
		{
			return настройка.EndsWith("cam_password");
		}

		bool этоИдентификационнаяНастройка(string настройка)
		{
			return настройка == "server.id"
				|| настройка == "server.inn";
		}

		bool этоСетеваяНастройка(string настройка)
		{
			return настройка == "server.gateway"
				|| настройка.StartsWith("server.mask")
				|| настройка.StartsWith("server.eth")
				|| настройка.StartsWith("server.ip")
				|| настройка == "server.port"
				|| настройка == "server.bcast";
		}

		bool этоВременнАяНастройка(string настройка)
		{
			return настройка == "time"
				|| настройка == "server.currenttz"
				|| настройка == "server.timeoffset"
				;
		}

		/// <summary>
		/// Определяется, надо ли степ-файл с данной настройкой шифровать
		/// или нет.
		/// </summary>
		public bool настройкаШифруется(string настройка)
		{
			// Only camera passwords mark the file for encryption, the same key kind gated by
			// КопироватьПароли.
			return этоПарольКамеры(настройка);
		}
    }
}
