/*
 * Access-rights objects for items that can be controlled. ДоступСУправлением adds a control right
 * to the connect, configure and archive-playback rights of Доступ. It reads and writes that right
 * either through a supplied control-rights holder or through the "ptz" setting of its own command
 * channel. ДоступДляСервера reuses the same storage but re-declares the archive and control
 * properties with server-specific editors and descriptions. Each class overrides the factory that
 * the Доступ constructor calls, so the read-only player view matches the concrete type.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using vi;
using System.Xml.Serialization;
using commonUtils;
using System.Media;
using System.Windows.Forms;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;


namespace ВидеоКлиент.Imp
{
	/// <summary>
	/// Доступ к управлению для камер
	/// </summary>
	public class ДоступСУправлением : Доступ, IДоступ
	{
		/// <summary>
		/// Optional holder of the control right; when null, the right is kept in the "ptz" setting
		/// instead. It is assigned only after the base constructor has run.
		/// </summary>
		private IОбъектСПравамиНаУправление объектСПравамиНаУправление;


		/// <summary>
		/// Право на управление камерой.
        /// </summary>
		[Description("Уровень доступа для управления")]
		[Category("Основные")]
		[TypeConverter(typeof(ПраваУправленияConvertor))]
		[Editor(typeof(ПраваУправленияEditor), typeof(UITypeEditor))]
		[DisplayName("Управление")]
		[Порядок(3)]
		[БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
		public ПраваНаУправление Управление
		{
			get
			{
				// When a holder is present, reads and writes go to it and the "ptz" setting is
				// never touched.
				if (объектСПравамиНаУправление != null)
				{
					return объектСПравамиНаУправление.ДоступНаУправление;
				}
				else
				{
					// Without a holder, the stored integer is converted to the application's scale
					// for this server Version, with 1 passed as the second argument of the read.
					return Access.server2app(получитьНастройкуInt("ptz", 1), Version);
				}
			}
			set
			{
				if (объектСПравамиНаУправление != null)
				{
					объектСПравамиНаУправление.ДоступНаУправление = value;
				}
				else
				{
					изменитьНастройку("ptz", Access.app2server(value));
				}
			}
		}

		/// <summary>
		/// This explicit IДоступ implementation forwards to the public property, replacing the
		/// Доступ version that reports a fixed value.
		/// </summary>
		ПраваНаУправление IДоступ.Управление
		{
			get { return Управление; }
			set { Управление = value; }
		}
		
		public ДоступСУправлением(ПередатчикКомманды хозяин, IОбъектСПравамиНаУправление объектСПравамиНаУправление, ВерсияСервера version)
			: base(хозяин, version)
		{
			this.объектСПравамиНаУправление = объектСПравамиНаУправление;
		}

		/// <summary>
		/// Called from the Доступ constructor before this class's constructor body runs, so it must
		/// not read объектСПравамиНаУправление; the wrapper only stores the reference.
		/// </summary>
		protected override IДоступ создатьДоступВПлеере()
		{
			return new ДоступВПлеереСУправлением(this);
		}

		public ДоступСУправлением(ПередатчикКомманды хозяин, ВерсияСервера version)
			: base(хозяин, version)
		{
			this.объектСПравамиНаУправление = null;
		}

		public override string ToString()
		{
			// Appends the control right to the base string; it prints as "?" unless the access
			// level reaches it and МожемУправлять is true.
			return base.ToString() + "/" + Управление.ToString(Уровень_доступа, Объект.МожемУправлять);
		}
	}

	/// <summary>
	/// Доступ к архиву на сервере
	/// </summary>
	public class ДоступДляСервера : ДоступСУправлением
	{
        [Description("Уровень доступа для просмотра записи")]
        [Category("Основные")]
        [TypeConverter(typeof(ПраваВоспроизведенияConvertor))]
        [Editor(typeof(ПраваВоспроизведенияАрхиваНаСервереEditor), typeof(UITypeEditor))]
        [DisplayName("Воспроизведение архива")]
        [Порядок(2)]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
        public override ПраваНаПросмотрАрхива Воспроизведение_Архива
        {
            get
            {
                return base.Воспроизведение_Архива;
            }
            set
            {
                base.Воспроизведение_Архива = value;
            }
        }

        [Description("Определяет, может ли пользователь выполнить принудительное сохранение буферов записи")]
        [Category("Основные")]
        [TypeConverter(typeof(ПраваУправленияConvertor))]
        [Editor(typeof(ПраваУправленияНаСервереEditor), typeof(UITypeEditor))]
        [DisplayName("Управление")]
        [Порядок(3)]
        [БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
        public new ПраваНаУправление Управление
        {
            get
            {
                return base.Управление;
            }
            set
            {
                base.Управление = value;
            }
        }

        protected override IДоступ создатьДоступВПлеере()
		{
			return new ДоступВПлеереДляСервера(this);
		}

		public ДоступДляСервера(ПередатчикКомманды хозяин, ВерсияСервера version)
			: base(хозяин, version)
		{
		}
	}
}
