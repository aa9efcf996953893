/*
 * Access-rights objects attached to items such as cameras and servers. Доступ stores the connect,
 * configure and archive-playback rights as settings of its command channel, converting between
 * server and application values by server version. It also forwards the IОбъектСУровнемДоступа
 * queries to the owner it is built with. When a setting under the "access." prefix arrives,
 * опознатьНастройку updates the owner's tree presence and notifies its server. Each Доступ builds
 * a read-only ДоступВПлеере view through a virtual factory. ДоступЗаглушка and ДоступПсевдосервера
 * keep rights in memory instead, and ДоступКонтроллёра takes archive rights from a separate
 * holder.
 */
using System.Xml.Serialization;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;
using vi;
using commonUtils;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;

namespace ВидеоКлиент.Imp
{
	[TypeConverter(typeof(СложныйОбъектConverter))]
	public class Доступ : ПередатчикКомманды, IДоступ, IОбъектСУровнемДоступа
	{
		/// <summary>
		/// Server version used for every conversion between stored and displayed right values.
		/// </summary>
		protected vi.ВерсияСервера Version { get; private set; }
		/// <summary>
		/// Owner cast from хозяин in the constructor; every access-level query below is answered by
		/// it.
		/// </summary>
		private IОбъектСУровнемДоступа объект;

		#region IОбъектСУровнемДоступа Members

		public int Уровень_доступа
		{
			get { return объект.Уровень_доступа; }
		}

		IДоступ IОбъектСУровнемДоступа.Права
		{
			get { return объект.Права; }
		}

		IПолитикаБезопасностиОбъекта IОбъектСУровнемДоступа.ПолитикаБезопасности
		{
			get { return объект.ПолитикаБезопасности; }
		}

		bool IОбъектСУровнемДоступа.МожемПодключиться
		{
			get { return объект.МожемПодключиться; }
		}

		bool IОбъектСУровнемДоступа.МожемНастраивать
		{
			get { return объект.МожемНастраивать; }
		}

		bool IОбъектСУровнемДоступа.МожемВоспроизводить
		{
			get { return объект.МожемВоспроизводить; }
		}

		bool IОбъектСУровнемДоступа.МожемУправлять
		{
			get { return объект.МожемУправлять; }
		}

		#endregion

		#region ПарсингНастроек

		public const string СТРОКА_НАСТРОЙКИ = "access.";
		private static bool этоНастройкаПрав(string настройка)
		{
			return настройка.StartsWith(СТРОКА_НАСТРОЙКИ);
		}

		/// <summary>
		/// Returns the same "access." prefix that опознатьНастройку tests for.
		/// </summary>
		protected override string строкаНастройки
		{
			get { return СТРОКА_НАСТРОЙКИ; }
		}

		public override bool опознатьНастройку(string настройка, string value)
		{
			if (этоНастройкаПрав(настройка))
			{
				// For a "read" or "play" setting, an owner that lives in the tree is added to or
				// removed from it according to what МожемПодключиться now reports.
				if ((настройка.EndsWith("read") || настройка.EndsWith("play")) && объект is IОбъектВДереве)
				{
					if (объект.МожемПодключиться)
					{
						((IОбъектВДереве)объект).добавитьСебяВДерево();
					}
					else
					{
						((IОбъектВДереве)объект).убратьСебяИзДерева();
					}
				}

				// Every access setting, whatever its suffix, is reported to the server of a
				// signal-source owner.
				if (объект is IИсточникСигнала)
				{
					(объект as IИсточникСигнала).Сервер.OnИзменениеНастроекБезопасности();
				}

				// True means the setting was handled here; settings without the prefix return
				// false.
				return true;
			}
			return false;
		}

		#endregion
		#region Проигрывание На Клиенте
		/// <summary>
		/// Read-only view created once, in the constructor, by создатьДоступВПлеере.
		/// </summary>
		protected IДоступ доступВПлеере;
		#endregion

		#region IДоступ Members

		public IОбъектСУровнемДоступа Объект
		{
			get { return объект; }
		}

		public event Action<IДоступ> ДоступИзменён;

		/// <summary>
		/// Raised by the setters of the stored rights, with this object as the argument.
		/// </summary>
		protected void OnДоступИзменён()
		{
			if (ДоступИзменён != null) ДоступИзменён(this);
		}

		/// <summary>
		/// Право на подключение.
		/// </summary>
		[Description("Уровень доступа для подключения")]
		[Category("Основные")]
		[TypeConverter(typeof(ПраваПодключенияConvertor))]
		[Editor(typeof(ПраваПодключенияEditor), typeof(UITypeEditor))]
		[DisplayName("Подключение")]
		[Порядок(0)]
		[БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
		public virtual ПраваНаПодключение Подключение
		{
			// Reads the stored value of setting "read" (with 1 passed as the second argument) and
			// converts it for this server version. The setter converts it back and raises
			// ДоступИзменён.
			get { return Access.server2app(получитьНастройкуInt("read", 1), Version); }
			set { изменитьНастройку("read", Access.app2server(value)); OnДоступИзменён(); }
		}

		/// <summary>
		/// Право на настройку параметров камеры
        /// </summary>
        [Description("Уровень доступа для настройки")]
		[Category("Основные")]
		[TypeConverter(typeof(ПраваНастройкиConvertor))]
		[Editor(typeof(ПраваНастройкиEditor), typeof(UITypeEditor))]
		[DisplayName("Настройка")]
		[Порядок(1)]
		[БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
		public virtual ПраваНаНастройку Настройка
		{
			get { return Access.server2app(получитьНастройкуInt("write", 1), Version); }
			set { изменитьНастройку("write", Access.app2server(value)); OnДоступИзменён(); }
		}

		/// <summary>
		/// Право на просмотр записи, которая в данный момент доступна на сервере
        /// </summary>
        [Description("Уровень доступа для просмотра записи")]
		[Category("Основные")]
		[TypeConverter(typeof(ПраваВоспроизведенияConvertor))]
		[Editor(typeof(ПраваВоспроизведенияАрхиваEditor), typeof(UITypeEditor))]
		[DisplayName("Воспроизведение архива")]
		[Порядок(2)]
		[БезопасностьСвойства(ОставлятьВидимыми = ВидыПрав.Подключение | ВидыПрав.Настройка)]
		public virtual ПраваНаПросмотрАрхива Воспроизведение_Архива
		{
			get { return Access.server2app(получитьНастройкуInt("play", 1), Version); }
			set { изменитьНастройку("play", Access.app2server(value)); OnДоступИзменён(); }
		}

		ПраваНаУправление IДоступ.Управление
		{
			// Base access always reports control right 12 and ignores writes; ДоступСУправлением
			// replaces this with a stored value.
			get { return 12; }
			set { }
		}
		#endregion

		#region Проигрывание На Клиенте
		IДоступ IДоступ.ПраваВПлеере{
			get { return доступВПлеере;}
		}
		#endregion

		public Доступ(ПередатчикКомманды хозяин, ВерсияСервера version)
			: base(хозяин, 0)
		{
			// Throws InvalidCastException if хозяин does not implement IОбъектСУровнемДоступа.
			this.объект = (IОбъектСУровнемДоступа)хозяин;
			Version = version;
			// This virtual call runs from the constructor, so a subclass override executes before
			// that subclass's own constructor body and sees its fields still unset.
			доступВПлеере = создатьДоступВПлеере();
		}

		protected virtual IДоступ создатьДоступВПлеере()
		{
			return new ДоступВПлеере(this);
		}

		public override string ToString()
		{
			// Each right prints only when the access level allows it and the owner permits the
			// action, giving strings such as "1/?/1".
			return Подключение.ToString(Уровень_доступа, Объект.МожемПодключиться) + "/" +
				Настройка.ToString(Уровень_доступа, Объект.МожемНастраивать) + "/" +
				Воспроизведение_Архива.ToString(Уровень_доступа, Объект.МожемВоспроизводить);
		}

		public override bool Equals(object obj)
		{
			// Equality and hash both come from ToString, so two objects whose rendered rights
			// match are equal. The result can change as the settings or the access level change.
			return obj != null && this.ToString().Equals(obj.ToString());
		}
		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}
	}

	/// <summary>
	/// Параметры Доступа, которые будут выводится в плеере
	/// </summary>
	[TypeConverter(typeof(СложныйОбъектConverter))]
	public class ДоступВПлеере : IДоступ
	{
		protected IДоступ доступ;

		/// <summary>
		/// The view never raises change events; subscriptions are discarded.
		/// </summary>
		event Action<IДоступ> IДоступ.ДоступИзменён
		{
			add { }
			remove { }
		}

		public ДоступВПлеере(IДоступ доступ)
		{
			this.доступ = доступ;
		}

		IДоступ IДоступ.ПраваВПлеере
		{
			get
			{
				return this;
			}
		}

		[ReadOnly(true)]
		[Description("Уровень доступа для подключения")]
		[Category("Основные")]
		[TypeConverter(typeof(ПраваПодключенияConvertor))]
		[Editor(typeof(ПраваПодключенияEditor), typeof(UITypeEditor))]
		[DisplayName("Подключение")]
		[Порядок(0)]
		public ПраваНаПодключение Подключение
		{
			// Every property reads through to the wrapped access, and the setters do nothing,
			// matching ReadOnly(true).
			get { return доступ.Подключение; }
			set { }
		}

		[ReadOnly(true)]
		[Description("Уровень доступа для настройки")]
		[Category("Основные")]
		[TypeConverter(typeof(ПраваНастройкиConvertor))]
		[Editor(typeof(ПраваНастройкиEditor), typeof(UITypeEditor))]
		[DisplayName("Настройка")]
		[Порядок(1)]
		public ПраваНаНастройку Настройка
		{
			get { return доступ.Настройка; }
			set { }
		}

		[ReadOnly(true)]
		[Description("Уровень доступа для просмотра записи")]
		[Category("Основные")]
		[TypeConverter(typeof(ПраваВоспроизведенияConvertor))]
		[Editor(typeof(ПраваВоспроизведенияАрхиваEditor), typeof(UITypeEditor))]
		[DisplayName("Воспроизведение архива")]
		[Порядок(2)]
		public ПраваНаПросмотрАрхива Воспроизведение_Архива
		{
			get { return доступ.Воспроизведение_Архива; }
			set { }
		}

		ПраваНаУправление IДоступ.Управление
		{
			get { return доступ.Управление; }
			set { }
		}
		public IОбъектСУровнемДоступа Объект
		{
			get { return доступ.Объект; }
		}

		public override string ToString()
		{
			return доступ.ToString();
		}
	}

	public class ДоступВПлеереСУправлением : ДоступВПлеере
	{
		public ДоступВПлеереСУправлением(IДоступ доступ)
			: base(доступ) { }

		/// <summary>
		/// Право на управление камерой.
		/// </summary>
		[ReadOnly(true)]
		[Description("Уровень доступа для управления")]
		[Category("Основные")]
		[TypeConverter(typeof(ПраваУправленияConvertor))]
		[Editor(typeof(ПраваУправленияEditor), typeof(UITypeEditor))]
		[DisplayName("Управление")]
		[Порядок(3)]
        [БезопасностьСвойства(Зависимость = ВидыПрав.Настройка, ОставлятьВидимыми = ВидыПрав.Настройка)]
        public ПраваНаУправление Управление
		{
			// Reads the explicit IДоступ.Управление of ДоступВПлеере, which forwards to the
			// wrapped access.
			get { return ((IДоступ)this).Управление; }
			set { }
		}
	}

	public class ДоступВПлеереДляСервера : ДоступВПлеереСУправлением
	{
		public ДоступВПлеереДляСервера(IДоступ доступ)
			: base(доступ) { }

        [ReadOnly(true)]
		[Description("Определяет, может ли пользователь выполнить принудительное сохранение буферов записи")]
		[Category("Основные")]
		[TypeConverter(typeof(ПраваУправленияConvertor))]
		[Editor(typeof(ПраваУправленияEditor), typeof(UITypeEditor))]
		[DisplayName("Управление")]
		[Порядок(3)]
        [БезопасностьСвойства(Зависимость = ВидыПрав.Настройка, ОставлятьВидимыми = ВидыПрав.Настройка)]
        public new ПраваНаУправление Управление
		{
			get { return base.Управление; }
			// The base setter ignores the value, so this property is effectively read-only as
			// well.
			set { base.Управление = value; }
		}
	}

	
	/// <summary>
	/// Для целей псевдосервера
	/// </summary>
	public class ДоступЗаглушка : IДоступ
	{
		ПраваНаПодключение подключение;
		ПраваНаНастройку настройка;
		ПраваНаПросмотрАрхива воспроизведениеАрхива;
		protected IОбъектСУровнемДоступа объект;

		event Action<IДоступ> IДоступ.ДоступИзменён
		{
			add {}
			remove {}
		}

		IДоступ IДоступ.ПраваВПлеере
		{
			get
			{
				return this;
			}
		}

		[Description("Уровень доступа для подключения")]
		[Category("Основные")]
		[TypeConverter(typeof(ПраваПодключенияConvertor))]
		[Editor(typeof(ПраваПодключенияEditor), typeof(UITypeEditor))]
		[Порядок(0)]
		[DisplayName("Подключение")]
        [ReadOnly(true)]
        public virtual ПраваНаПодключение Подключение
		{
			get
			{
				// A stored level of 0 reads as 1. For example, constructing with подключение 0
				// makes this getter return a new ПраваНаПодключение(1); the same holds for the
				// other two rights.
				if (this.подключение.CompareTo(0) != 0)
				{
					return this.подключение;
				}
				return new ПраваНаПодключение(1);
			}
			set
			{
				this.подключение = value;
			}
		}

        [ReadOnly(true)]
        [Description("Уровень доступа для настройки")]
		[Category("Основные")]
		[TypeConverter(typeof(ПраваНастройкиConvertor))]
		[Editor(typeof(ПраваНастройкиEditor), typeof(UITypeEditor))]
		[Порядок(1)]
		[DisplayName("Настройка")]
		public ПраваНаНастройку Настройка
		{
			get
			{
				if (this.настройка.CompareTo(0) != 0)
				{
					return this.настройка;
				}
				return new ПраваНаНастройку(1);
			}
			set
			{
				this.настройка = value;
			}
		}

        [ReadOnly(true)]
        [Description("Уровень доступа для просмотра записи")]
		[Category("Основные")]
		[TypeConverter(typeof(ПраваВоспроизведенияConvertor))]
		[Editor(typeof(ПраваВоспроизведенияАрхиваEditor), typeof(UITypeEditor))]
		[Порядок(2)]
		[DisplayName("Воспроизведение архива")]
		public virtual ПраваНаПросмотрАрхива Воспроизведение_Архива
		{
			get
			{
				if (this.воспроизведениеАрхива.CompareTo(0) != 0)
				{
					return this.воспроизведениеАрхива;
				}
				return new ПраваНаПросмотрАрхива(1);
			}
			set
			{
				this.воспроизведениеАрхива = value;
			}
		}

        ПраваНаУправление IДоступ.Управление
        {
			// Fixed control right, as in Доступ; writes are ignored.
			get { return 12; }
			set { }
		}

		public IОбъектСУровнемДоступа Объект
		{
			get { return this.объект; }
		}

		public ДоступЗаглушка(IОбъектСУровнемДоступа объект, int подключение, int настройка, int воспроизведениеАрхива)
		{
			this.объект = объект;
			this.подключение = new ПраваНаПодключение(подключение);
			this.настройка = new ПраваНаНастройку(настройка);
			this.воспроизведениеАрхива = new ПраваНаПросмотрАрхива(воспроизведениеАрхива);
		}

		/// <summary>
		/// All three rights start at 1.
		/// </summary>
		public ДоступЗаглушка(IОбъектСУровнемДоступа объект)
		{
			this.объект = объект;
			this.подключение = new ПраваНаПодключение(1);
			this.настройка = new ПраваНаНастройку(1);
			this.воспроизведениеАрхива = new ПраваНаПросмотрАрхива(1);
		}

		public override string ToString()
		{
			// Unlike Доступ, no permission flag hides a right here; only the owner's access level
			// can turn it into "?".
			return this.Подключение.ToString(объект.Уровень_доступа, true) + "/" +
				this.Настройка.ToString(объект.Уровень_доступа, true) + "/" +
				this.Воспроизведение_Архива.ToString(объект.Уровень_доступа, true);
		}
	}

	public class ДоступПсевдосервера : ДоступЗаглушка
	{
		public ДоступПсевдосервера(IОбъектСУровнемДоступа объект, int подключение, int настройка, int воспроизведениеАрхива)
			: base(объект, подключение, настройка, воспроизведениеАрхива) { }

		/// <summary>
		/// Raised after Подключение or Воспроизведение_Архива is set; Настройка is not overridden
		/// and raises nothing.
		/// </summary>
		public event ДоступHandler Изменён;

		/// <summary>
		/// ReadOnly(false) makes this right editable in a property grid, unlike the read-only base
		/// property.
		/// </summary>
		[ReadOnly(false)]
		public override ПраваНаПодключение Подключение
		{
			get { return base.Подключение; }
			set { base.Подключение = value; if (Изменён != null) Изменён(this); }
		}

		[ReadOnly(false)]
		public override ПраваНаПросмотрАрхива Воспроизведение_Архива
		{
			get { return base.Воспроизведение_Архива; }
			set { base.Воспроизведение_Архива = value; if (Изменён != null) Изменён(this); }
		}
	}

    /// <summary>
    /// Доступ к управлению для контроллёров
    /// </summary>
    public class ДоступКонтроллёра : ДоступСУправлением
    {
        /// <summary>
        /// Holder of the archive-playback right; reads and writes go to it instead of the "play"
        /// setting.
        /// </summary>
        private IОбъектСПравамиНаАрхив хозяинПравНаПросмотрАрхива;

        /// <summary>
        /// Право на просмотр записи, которая в данный момент доступна на сервере
        /// </summary>
        [ReadOnly(true)]
        [DisplayName("Воспроизведение архива (c Ввод/Вывод)")]
        public override ПраваНаПросмотрАрхива Воспроизведение_Архива
        {
            get
            {
                return хозяинПравНаПросмотрАрхива.Воспроизведение_Архива;
            }
            set
            {
                хозяинПравНаПросмотрАрхива.Воспроизведение_Архива = value;
            }
        }

        /// <summary>
        /// Uses the ДоступСУправлением constructor without a control holder, so the control right
        /// is kept in the "ptz" setting.
        /// </summary>
        public ДоступКонтроллёра(ПередатчикКомманды хозяин, IОбъектСПравамиНаАрхив хозяинПравНаПросмотрАрхива, ВерсияСервера version)
            : base(хозяин, version)
        {
            this.хозяинПравНаПросмотрАрхива = хозяинПравНаПросмотрАрхива;
        }

    }
}
