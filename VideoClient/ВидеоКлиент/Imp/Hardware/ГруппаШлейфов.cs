/*
 * Models one group of loops in a Вэрс controller. It reads its settings under the prefix "[n].",
 * holds an array of Шлейф sized by the numPins setting, and pushes controller state to the loops.
 * Loops are numbered across the controller as group number times ЧИСЛО_ШЛЕЙФОВ plus position, and
 * the same formula picks each loop's entry in the state array. Changing numPins, either through
 * the property or through an incoming setting, rebuilds the loops on the synchronizing thread and
 * re-adds them to the tree. The group also offers duty on/off context-menu commands and exposes
 * its loops as a collection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp.Hardware
{
	[System.ComponentModel.TypeConverter(typeof(utils.Convertors.СложныйОбъектConverter))]
	public class ГруппаШлейфов : ПередатчикКомманды, IГруппаШлейфов, IИсточникСигнала
	{
		public const int ЧИСЛО_ШЛЕЙФОВ = 8;

		private Вэрс вэрс;
		private Шлейф[] шлейфы;

		public const string ИМЯ = "группа";

		private const string НазваниеСтрокаНастройки = "caption";

		private ГруппаШлейфовВПлеере группаШлейфовВПлеере;
		private ВидеоКлиент.utils.Decorators decorators;
		private УправлениеОтображением _управлениеОтображением;

		#region SettingsProperties
		/// <summary>
		/// Количество отображаемых шлейфов внутри группы.
		/// </summary>
		[System.ComponentModel.DisplayName("Число шлейфов")]
		[System.ComponentModel.Description("Число шлейфов, которые следует отображать")]
		[System.ComponentModel.Category("Общие")]
		[System.ComponentModel.TypeConverter(typeof(utils.Convertors.ЧислоКонтактовConverter))]
		[utils.Convertors.СвойствоВидимоПриНехваткеПравНастройки]
		public int ЧислоПинов
		{
			// defaultNumPins, which is ЧИСЛО_ШЛЕЙФОВ (8), is passed as the default value.
			get { return получитьНастройкуInt("numPins", defaultNumPins); }
			set
			{
				// The new count is stored first because создатьШлейфы reads it back through this
				// getter.
				изменитьНастройку("numPins", value);
				изменитьЧислоШлейфов();
			}
		}

		/// <summary>
		/// Изменить количество <see cref="Шлейф">шлейфов</see> внутри группы.
		/// </summary>
		private void изменитьЧислоШлейфов()
		{
			// Without a display controller nothing is rebuilt, so the array keeps its old length.
			if (управлениеОтображением == null)
				return;

			System.ComponentModel.ISynchronizeInvoke synchronize = Сервер.СистемныеОбъекты.synchronizeInvoke;
			// Off the synchronizing thread the rebuild is queued with BeginInvoke and this call
			// returns at once, so the loops change later, not before the setter returns.
			if (synchronize.InvokeRequired)
			{
				synchronize.BeginInvoke(new Action(изменитьЧислоШлейфов), null);
				return;
			}

			убратьШлейфыИзДерева();
			for (int i = 0; i < шлейфы.Length; ++i)
			{
				шлейфы[i].Dispose();
			}
			создатьШлейфы();
			// For a lost controller the new loops are created but neither added to the tree nor
			// given a state.
			if (Вэрс.IsLost)
				return;
			добавитьШлейфыВДерево();
			// Applies the controller's current loop states to the freshly created loops.
			изменитьСостояние(Вэрс.vers.VersShlafes);
		}

		#endregion
		
		#region IОбъектВДереве Implementation
		public Вэрс Вэрс { get { return вэрс; } }

		public Сервер Сервер { get { return вэрс.Сервер; } }

		/// <summary>
		/// Название группы.
		/// </summary>
		[System.ComponentModel.Description("Название группы")]
		[System.ComponentModel.Category("Общие")]
		[System.ComponentModel.DisplayName("Название")]
		[utils.Convertors.СвойствоВидимоПриНехваткеПравНастройки]
		public string Название
		{
			get
			{
				string строка = GetTitle1251(НазваниеСтрокаНастройки);
				// With no stored caption the name uses the 1-based position, so group 0 becomes
				// "группа 1".
				if (строка == null)
					строка = "группа " + (порядковыйНомер + 1);
				return строка;
			}
			set { SetTitle1251(value); }
		}
		#endregion

		#region IОбъектСУровнемДоступа Implementation

		public int Уровень_доступа { get { return вэрс.Уровень_доступа; } }

		public IДоступ Права { get { return вэрс.Права; } }

		public IПолитикаБезопасностиОбъекта ПолитикаБезопасности { get { return вэрс.ПолитикаБезопасности; } }

		public Boolean МожемПодключиться { get { return вэрс.МожемПодключиться; } }

		public Boolean МожемНастраивать { get { return вэрс.МожемНастраивать; } }

		public Boolean МожемВоспроизводить { get { return вэрс.МожемВоспроизводить; } }

		public Boolean МожемУправлять { get { return вэрс.МожемУправлять; } }

		#endregion

		/// <summary>
		/// Конструктор. Задать вэрс (контроллер, куда входит группа) и порядковый номер группы в нём.
		/// После конструктора надо вызвать метод добавитьСебяВДерево()
		/// </summary>
		/// <param name="вэрс">Контроллер, в который входит группа.</param>
		/// <param name="порядковыйНомер">Порядковый номер группы в контроллере.</param>
		public ГруппаШлейфов(Вэрс вэрс, int порядковыйНомер) : base(вэрс, порядковыйНомер)
		{
			this.вэрс = вэрс;
			decorators = DecoratorsFactory.createDecorators(this);

			// Requires the controller's ОбъектВПлеере to be a ВэрсВПлеере; the cast throws
			// otherwise.
			группаШлейфовВПлеере = new ГруппаШлейфовВПлеере(this, (ВэрсВПлеере)вэрс.ОбъектВПлеере);
			
			создатьШлейфы();

		}

		private void создатьШлейфы()
		{
			шлейфы = new Шлейф[ЧислоПинов];
			for (int i = 0; i < шлейфы.Length; ++i)
			{
				// Controller-wide loop number, e.g. group 2, position 3 gives 2 * 8 + 3 = 19.
				шлейфы[i] = new Шлейф(this, порядковыйНомер * ЧИСЛО_ШЛЕЙФОВ + i);
			}
		}

		public void добавитьСебяВДерево()
		{
			ОбъектВДеревеHelper.добавитьСебяВДерево(вэрс, this);
		}

		private void добавитьШлейфыВДерево()
		{
			for (int i = 0; i < шлейфы.Length; ++i)
			{
				шлейфы[i].добавитьСебяВДерево();
			}
		}

		private void убратьШлейфыИзДерева()
		{
			for (int i = 0; i < шлейфы.Length; ++i)
			{
				шлейфы[i].убратьСебяИзДерева();
			}
		}
		/// <summary>
		/// Убрать себя(группу) и входящие шлейфы из дерева.
		/// </summary>
		public void убратьСебяИзДерева()
		{
			ОбъектВДеревеHelper.убратьСебяИзДерева(this);
		}

		public void изменитьСостояние(HWControllers.SVersShlafe[] shlafes)
		{
			for (int i = 0; i < шлейфы.Length; ++i)
			{
				// Reads shlafes[порядковыйНомер * 8 + i], so the array must reach the last loop's
				// number; group 1 with 8 loops uses entries 8 to 15.
				шлейфы[i].изменитьСостояние(shlafes[порядковыйНомер * ЧИСЛО_ШЛЕЙФОВ + i]);
			}
		}

		public override vi.ТипИсточникаEnum Категория { get { return vi.ТипИсточникаEnum.ГруппаПинов; } }

		#region IОбъектВДереве Implementation
		utils.Decorators IОбъектВДереве.Декораторы
		{
			get
			{
				return decorators;
			}
		}

		public int Отображение
		{
			get { return (int)DisplayingVariants.Полное; }
		}

		/// <summary>
		/// Метод должен использоваться при создании контекстного меню для конкретного соединения.
		/// </summary>
		/// <returns>Массив команд для контроллера/группы шлейфов/шлейфа, отправляемых на сервер.</returns>
		public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
		{
			List<КоммандаКонтекстногоМеню> результат = new List<КоммандаКонтекстногоМеню>();
			// Without control rights no commands are added and the list stays empty.
			if (МожемУправлять)
			{
				результат.Add(new КоммандаКонтекстногоМенюШлейфаИГрупп("Поставить на дежурство", комманда_Поставить, (int)ПостановкаEnum.ПоставитьГруппуНаДежурство, ПорядковыйНомер));
				результат.Add(new КоммандаКонтекстногоМенюШлейфаИГрупп("Снять с дежурства", комманда_Снять, (int)ПостановкаEnum.СнятьГруппуСДежурства, ПорядковыйНомер));
			}
			return результат;
		}

		private void комманда_Поставить(object sender, EventArgs e)
		{
			КоммандаКонтекстногоМенюШлейфаИГрупп tag = (КоммандаКонтекстногоМенюШлейфаИГрупп)sender;
			// A command that carries a композиция sets duty on it instead of on this group.
			if (tag.композиция != null)
				вэрс.дежурствоГруппу(tag.композиция, true);
			else
				вэрс.дежурствоГруппу(this, true);
		}

		private void комманда_Снять(object sender, EventArgs e)
		{
			КоммандаКонтекстногоМенюШлейфаИГрупп tag = (КоммандаКонтекстногоМенюШлейфаИГрупп)sender;
			if (tag.композиция != null)
				вэрс.дежурствоГруппу(tag.композиция, false);
			else
				вэрс.дежурствоГруппу(this, false);
		}
        
		#endregion

		public УправлениеОтображением управлениеОтображением
		{
			get { return _управлениеОтображением; }
			set { _управлениеОтображением = value; }
		}

		public void Refresh()
		{
			if (управлениеОтображением != null)
				управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
		}

		public IОбъектВДереве ОбъектВПлеере
		{
			get { return группаШлейфовВПлеере; }
		}

		IОбъектВДереве IОбъектВДереве.ОбъектВРеале
		{
			get { return this; }
		}

		#region IDisposable Members

		public void Dispose()
		{
			for (int i = 0; i < шлейфы.Length; ++i)
			{
				шлейфы[i].Dispose();
			}
			// An empty array makes later passes over шлейфы, such as изменитьСостояние or a second
			// Dispose, do nothing instead of touching disposed loops.
			шлейфы = new Шлейф[0];
			if (управлениеОтображением != null)
				управлениеОтображением = null;
		}

		#endregion

		/// <summary>
		/// Settings prefix for this group, e.g. "[1]." for group 1; опознатьНастройку strips it
		/// before passing names to the loops.
		/// </summary>
		protected override string строкаНастройки { get { return "[" + порядковыйНомер + "]."; } }

		/// <summary>
		/// Это название группы шлейфов, или, за неимением оного - "группа 1".
		/// </summary>
		/// <returns>Это название группы шлейфов.</returns>
		public override string ToString()
		{
			return Название;
		}

		/// <summary>
		/// Разобрать настройку с учётом строки группы.
		/// </summary>
		/// <param name="настройка">Имя настройки. Может содержать в начале строку группы.</param>
		/// <param name="value">Значение настройки.</param>
		/// <returns>Опознано - true, иначе - false.</returns>
		public override bool опознатьНастройку(string настройка, string value)
		{
			// Names outside this group's prefix are rejected; after the prefix is stripped,
			// numPins triggers a rebuild that reads the count from settings, not from value.
			if (!настройка.StartsWith(строкаНастройки))
				return false;
			настройка = настройка.Substring(строкаНастройки.Length);
			if (настройка.StartsWith("numPins"))
			{
				изменитьЧислоШлейфов();
				return true;
			}
			// The stripped name is offered to each loop in order, and the first loop that accepts
			// it ends the search.
			for (int i = 0; i < шлейфы.Length; ++i)
			{
				if (шлейфы[i].опознатьНастройку(настройка, value))
					return true;
			}
			return false;
		}

		#region IGroupOfChannels Implementation

		#region ICollection and IEnumerator implementation
        
		public bool IsSynchronized
		{
			get { return шлейфы.IsSynchronized; }
		}

		public int Count
		{
			get { return шлейфы.Length; }
		}

		public void CopyTo(System.Array array, int index)
		{
			шлейфы.CopyTo(array, index);
		}

		public object SyncRoot
		{
			get { return шлейфы.SyncRoot; }
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return шлейфы.GetEnumerator();
		}

		#endregion

		public Шлейф this[int index]
		{
			get 
			{
				// Negative indices, indices of 8 and above, and indices past the current loop
				// count give null instead of throwing.
				if (index >= 0 && index < ЧИСЛО_ШЛЕЙФОВ && index < шлейфы.Length)
					return шлейфы[index];
				return null;
			}
		}

		IШлейф IГруппаШлейфов.this[int index]
		{
			get
			{
				return this[index];
			}
		}

		#endregion

		/// <summary>
		/// The controller's number, not this group's.
		/// </summary>
		public int Адрес { get { return Вэрс.ПорядковыйНомер; } }

		public int defaultNumPins { get { return ЧИСЛО_ШЛЕЙФОВ; } }
	}
}
