/*
 * Holds mail-sending options in a form a PropertyGrid can edit. DisplayName and Description supply
 * labels and help text. TypeConverter attributes govern how the port, sender address, SSL flag,
 * interval and code page are shown and parsed.
 */
using System;
using System.ComponentModel;
using ВидеоКлиент.utils.Convertors;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Логика
{
	public class EmailSettings
	{
		[DisplayName("Адрес")]
		[Description("Адрес почтового сервера. Может быть задан как ip-адрес или как символьное имя.")]
		public string Host {get;set;}
		
		/// <summary>
		/// Nullable, so an unset port is kept apart from 0. EnableSSL is likewise nullable to keep
		/// unset apart from false.
		/// </summary>
		[DisplayName("Порт")]
		[Description("Порт почтового сервера.")]
		[TypeConverter(typeof(MyNullableConverter<Int32>))]
		public Int32? Port { get; set; }
		
		[DisplayName("Адрес отправителя")]
		[Description("Адрес, который будет подставлен в поле \"От кого\".")]
		[TypeConverter(typeof(EmailAddressConverter))]
		public String From { get; set; }

		[DisplayName("Тема")]
		[Description("Текст, который будет подставлен в поле \"Тема\".")]
		public string Subject { get; set; }

		[DisplayName("Пользователь")]
		[Description("Имя пользователя для подключения к почтовому серверу.")]
		public String Login { get; set; }
		
		/// <summary>
		/// PasswordPropertyText makes the grid mask this value.
		/// </summary>
		[DisplayName("Пароль")]
		[PasswordPropertyText(true)]
		[Description("Пароль для подключения к почтовому серверу.")]
		public String Password { get; set; }
		
		[DisplayName("Включить SSL")]
		[Description("Использовать SSL при соединении с почтовым сервером.")]
		[TypeConverter(typeof(MyBoolNullableConverter))]
		public Boolean? EnableSSL { get; set; }
		
		[DisplayName("Интервал посылки сообщений")]
		[Description("Сообщения будут накапливаться и отправляться в одном письме не чаще указанного интервала времени.\nЗначение можно редактировать вручную.")]
		[TypeConverter(typeof(MailingIntervalConverter))]
		public TimeSpan MailingInterval { get; set; }

		[DisplayName("Кодировка")]
		[Description("Номер кодовой страницы, используемой для кодирования письма.\nМожно вручную указать номер страницы.")]
		[TypeConverter(typeof(CodePageConverter))]
		public Int32 BodyCodePage { get; set; }


		/// <summary>
		/// MemberwiseClone gives a shallow copy. Every property is a string, nullable value,
		/// TimeSpan or int, so the copy can be edited without changing the original.
		/// </summary>
		public EmailSettings Clone()
		{
			return (EmailSettings)MemberwiseClone();
		}
	}
}
