/*
 * Extends video recording for a camera with sound by pairing it with the audio recording mode
 * whose time zone has the same ПорядковыйНомер. That audio mode's Запись is exposed as the Звук
 * property. Both objects are offered as a composite, this first and the audio mode second.
 * Settings lookup falls back to the audio mode when the base finds nothing.
 */
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using System.Security.Principal;
using System.ComponentModel;
using System.Xml.Serialization;
using ВидеоКлиент.utils.Editors;
using ВидеоКлиент.utils.Convertors;
using MyMenu;
using ВидеоКлиент.Imp.ОбъектыНастройки;
using ВидеоКлиент.utils;
using System.ComponentModel.Design.Serialization;
using commonUtils;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp
{
	////////////////////////////////////////////////////////////////////////////////////////
	//запись
	[TypeConverter(typeof(РежимЗаписиВидеоСоЗвукомConverter))]
	public class РежимЗаписиВидеоСоЗвуком : РежимЗаписиВидео2, IКомпозитныйОбъект
	{
		protected РежимЗаписиАудио режимЗаписиАудио;

		public const string Звук_PropertyName = "Звук";

		public Аудиовход Аудиовход
		{
			// Reaches the audio input by casting the base's видеовход to КамераСоЗвуком.
			get { return ((КамераСоЗвуком)видеовход).Аудиовход; }
		}

		public РежимЗаписиАудио РежимЗаписиАудио
		{
			get { return режимЗаписиАудио; }
		}

		[Description("Запись звука"), Category("Общие"), TypeConverter(typeof(myEnumConverter))]
		[ОбъектНастройки(typeof(РежимЗаписиАудио_ОбъектНастройки)), DisplayName("Звук")]
		[ПорядокAttribute(3), СвойствоВидимоПриНехваткеПравНастройки(ИндексОбъектаВКомпозиции=1)]
		public ВклВыклType Звук
		{
			get { return режимЗаписиАудио.Запись; }
			set { режимЗаписиАудио.Запись = value; }
		}

		private object[] объекты;

		public РежимЗаписиВидеоСоЗвуком(КамераСоЗвуком видеовход, IВременнаяЗона временнаяЗона)
			: base(видеовход, временнаяЗона)
		{
			// The first matching zone wins; if none matches, режимЗаписиАудио stays null and Звук
			// throws NullReferenceException.
			foreach (РежимЗаписиАудио р in видеовход.Аудиовход.Режим_записи)
			{
				if (р.Зона.ПорядковыйНомер == временнаяЗона.ПорядковыйНомер)
				{
					режимЗаписиАудио = р;
					break;
				}
			}

			// Index 1 is the audio mode, matching ИндексОбъектаВКомпозиции=1 on Звук.
			объекты = new object[] {
				this,
				режимЗаписиАудио
			};
		}

		object[] IКомпозитныйОбъект.Объекты
		{
			get { return объекты; }
		}

		public override ОбъектНастройки найтиОбъектНастройки(string настройка, string значение)
		{
			// A base match takes precedence; the audio mode is searched only when the base returns
			// null.
			ОбъектНастройки результат = base.найтиОбъектНастройки(настройка, значение);
			if (результат == null)
				результат = режимЗаписиАудио.найтиОбъектНастройки(настройка, значение);
			return результат;
		}
	}
}
