/*
 * Argument structs for scripted alarm and view actions: show a camera, play a sound, send email,
 * hold a view. Each writes its fields through XmlSerializeHelper under fixed keys and reads them
 * back from XmlDeserializeHelper. Most reads are wrapped in empty catch blocks, so a missing or
 * unreadable key leaves that field at its previous value.
 */
using System;
using commonUtils;
using Domination.Net;

namespace vi
{
	public struct АргументыВыводаКамеры
	{
		/// <summary>
		/// These constants bound приоритет. The struct itself stores whatever value it is given.
		/// </summary>
		public const int minПриоритет = 1;
		public const int maxПриоритет = 10;

		public static readonly АргументыВыводаКамеры Empty = new АргументыВыводаКамеры(МаркерИсточника.Empty, new TimeSpan(0), 1);
		public МаркерИсточника камера;
		public TimeSpan удержание;
		public int приоритет;

		public АргументыВыводаКамеры(МаркерИсточника камера, TimeSpan удержание, int приоритет)
		{
			this.камера = камера;
			this.удержание = удержание;
			this.приоритет = приоритет;
		}

		/// <summary>
		/// Empty uses Номер -1, so this test is true for Empty and for any deserialized camera
		/// whose number key was missing or unreadable.
		/// </summary>
		public bool IsEmpty { get { return камера.Номер < 0; } }

		public void serialize(XmlSerializeHelper serializeHelper)
		{
			serializeHelper.serialize("ТрКамераHost", камера.Host, (Host)null);
			serializeHelper.serialize("ТревожнаяКамера", камера.Номер.ToString());
			// The hold time is written as whole seconds, truncated, so 90.7 s is saved as "90".
			serializeHelper.serialize("Удержание", ((int)удержание.TotalSeconds).ToString());
			serializeHelper.serialize("Приоритет", приоритет.ToString());
		}

		public void deserialize(XmlDeserializeHelper deserializeHelper)
		{
			var host = string.Empty;
			// These defaults survive failed reads. A missing camera key gives number -1, which
			// IsEmpty reports as empty.
			var cam = -1;

			try {
				host = deserializeHelper.deserializeString("ТрКамераHost");
			}
			catch{}
			try {
				cam = deserializeHelper.deserializeInt("ТревожнаяКамера");
			} catch {}

			// If Host.TryParse yields null, Host.Empty is used instead. The source type is always
			// set to video here, whatever was saved.
			камера = new МаркерИсточника(Host.TryParse(host) ?? Host.Empty, cam, ТипИсточникаEnum.video);

			try {
				удержание = TimeSpan.FromSeconds(deserializeHelper.deserializeInt("Удержание"))
;			} catch {}
			try {
				приоритет = deserializeHelper.deserializeInt("Приоритет");
			} catch {}
		}
	}

	public struct АргументыТревогиСоЗвуком
	{
		public static readonly АргументыТревогиСоЗвуком Empty = new АргументыТревогиСоЗвуком(string.Empty, ТипСобытияEnum.Информация);
		public string Звук;
		public ТипСобытияEnum Важность;

		public АргументыТревогиСоЗвуком(string звук, ТипСобытияEnum важность)
		{
			Звук = звук;
			Важность = важность;
		}

		public void serialize(XmlSerializeHelper serializeHelper)
		{
			serializeHelper.serialize("Sound", Звук);
			serializeHelper.serialize("EventType", ((int)Важность).ToString());
		}

		public void deserialize(XmlDeserializeHelper deserializeHelper)
		{
			// Unlike EventType, the Sound read is not guarded, so a failure here propagates to the
			// caller.
			Звук = deserializeHelper.deserializeString("Sound");
			try {
				Важность = (ТипСобытияEnum)deserializeHelper.deserializeInt("EventType");
			} catch {}
		}
	}

	public struct АргументыТревогиEmail
	{
		public string Адресаты;

		public АргументыТревогиEmail(string адресат)
		{
			Адресаты = адресат;
		}

		public static АргументыТревогиEmail NewEmpty()
		{
			return new АргументыТревогиEmail(string.Empty);
		}

		public void serialize(XmlSerializeHelper serializeHelper)
		{
			serializeHelper.serialize("to", Адресаты);
		}

		public void deserialize(XmlDeserializeHelper deserializeHelper)
		{
			// Not wrapped in try, so any deserialization error reaches the caller.
			Адресаты = deserializeHelper.deserialize<string>("to");
		}
	}

	public struct АргументыУдержанияВида
	{
		public const int minПриоритет = 1;
		public const int maxПриоритет = 10;

		public static readonly АргументыУдержанияВида Empty = new АргументыУдержанияВида(string.Empty, new TimeSpan(0), 1, false, false);

		public string имяВида;
		/// <summary>
		/// По истечении удержания, в случае, если данный вид был зажженным
		/// переключить вид в дежурный вид, иначе перейти в архив
		/// </summary>
		public bool уходитьИзАрхивногоВида;

		public TimeSpan удержание;
		public int приоритет;
		public bool разворачивать;

		public АргументыУдержанияВида(string имяВида, TimeSpan удержание, int приоритет, bool разворачивать,
		bool уходитьИзАрхивногоВида)
		{
			this.имяВида = имяВида;
			this.удержание = удержание;
			this.приоритет = приоритет;
			this.разворачивать = разворачивать;
			this.уходитьИзАрхивногоВида = уходитьИзАрхивногоВида;
		}

		/// <summary>
		/// True only when the view name equals string.Empty, as in the Empty instance.
		/// </summary>
		public bool IsEmpty { get { return имяВида == string.Empty; } }

		public void serialize(XmlSerializeHelper serializeHelper)
		{
			serializeHelper.serialize("ViewName", имяВида);
			serializeHelper.serialize("Удержание", ((int)удержание.TotalSeconds).ToString());
			serializeHelper.serialize("Приоритет", приоритет.ToString());
			serializeHelper.serialize("Разворачивать", разворачивать.ToString());
			// Booleans are written with bool.ToString and read back with deserializeBool under the
			// same keys.
			serializeHelper.serialize("УходИзАрхива", уходитьИзАрхивногоВида.ToString());
		}

		public void deserialize(XmlDeserializeHelper deserializeHelper)
		{
			имяВида = deserializeHelper.deserializeString("ViewName");
			try {
				удержание = TimeSpan.FromSeconds(deserializeHelper.deserializeInt("Удержание"));
			} catch {}
			try {
				приоритет = deserializeHelper.deserializeInt("Приоритет");
			} catch {}
			try {
				разворачивать = deserializeHelper.deserializeBool("Разворачивать");
			} catch {}
			try {
				уходитьИзАрхивногоВида = deserializeHelper.deserializeBool("УходИзАрхива");
			} catch {}
		}
	}
}
