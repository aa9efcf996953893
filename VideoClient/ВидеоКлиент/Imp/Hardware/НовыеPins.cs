/*
 * Builds all its pins up front, one per index, and hands them out by index or by enumeration.
 * Identity, rights and tree place come from the owning module, while configuring and control are
 * always refused. The group's archive view is made on first request from the module's own archive
 * view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp.Hardware
{
	/// <summary>
	/// The inputs or the outputs of an ADAM module found in an archive's records (НовыйАдам): as
	/// many pins as a module of the kind has (7 inputs, 8 outputs), not inverted.
	/// </summary>
	public class НовыеPins : IPins
	{
		private readonly НовыйАдам адам;
		private readonly bool выходы;
		private readonly НовыйPin[] pins;
		private PinsВПлеере pinsВПлеере;
		private Decorators decorators;

		public НовыеPins(НовыйАдам адам, bool выходы)
		{
			this.адам = адам;
			this.выходы = выходы;
			// Pins are numbered from 0: inputs 0–6, outputs 0–7.
			pins = new НовыйPin[выходы ? 8 : 7];
			for (int i = 0; i < pins.Length; i++)
				pins[i] = new НовыйPin(this, i);
		}

		public НовыйАдам Адам
		{
			get { return адам; }
		}

		public bool Выходы
		{
			get { return выходы; }
		}

		public IPin this[int index]
		{
			// An index outside the array gives null, not an exception; for example, index 7 on the
			// inputs returns null.
			get { return index >= 0 && index < pins.Length ? pins[index] : null; }
		}

		public bool Инверсия
		{
			get { return false; }
		}

		public event СменаИнверсииHandler СменаИнверсии
		{
			// Inversion is always false here, so no change is ever raised and subscribers are not
			// kept.
			add { }
			remove { }
		}

		public int ПорядковыйНомер
		{
			get { return адам.ПорядковыйНомер; }
		}

		public Domination.Net.Host Host
		{
			get { return адам.Host; }
		}

		public ТипИсточникаEnum Категория
		{
			get { return выходы ? ТипИсточникаEnum.AdamOutPins : ТипИсточникаEnum.AdamInPins; }
		}

		public IСервер Сервер
		{
			get { return адам.Сервер; }
		}

		public МаркерИсточника Маркер
		{
			// Built anew on each call from the module's number and this group's category, so the
			// input and output groups of one module differ only in category.
			get { return new МаркерИсточника(Host, адам.ПорядковыйНомер, Категория); }
		}

		public int CompareTo(object obj)
		{
			// Groups compare as their module does.
			return адам.CompareTo(obj);
		}

		#region права: те же, что у модуля

		public int Уровень_доступа
		{
			get { return адам.Уровень_доступа; }
		}

		public IДоступ Права
		{
			get { return адам.Права; }
		}

		public IПолитикаБезопасностиОбъекта ПолитикаБезопасности
		{
			get { return адам.ПолитикаБезопасности; }
		}

		public bool МожемПодключиться
		{
			get { return адам.МожемПодключиться; }
		}

		public bool МожемНастраивать
		{
			get { return false; }
		}

		public bool МожемВоспроизводить
		{
			get { return адам.МожемВоспроизводить; }
		}

		public bool МожемУправлять
		{
			get { return false; }
		}

		#endregion

		#region дерево

		public Decorators Декораторы
		{
			get { return decorators ?? (decorators = DecoratorsFactory.createDecorators(this)); }
		}

		public int Отображение
		{
			get { return (int)(выходы ? СортировкаИсточников.Выходы : СортировкаИсточников.Входы); }
		}

		public IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
		{
			return new List<КоммандаКонтекстногоМеню>();
		}

		public УправлениеОтображением управлениеОтображением { get; set; }

		public void Refresh()
		{
			if (управлениеОтображением != null)
				управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
		}

		/// <summary>
		/// The archive view of the group, made when first asked for (the module's view must exist).
		/// </summary>
		public IОбъектВДереве ОбъектВПлеере
		{
			get
			{
				if (pinsВПлеере == null)
				{
					// The module's view must be an АдамВПлеере, or this cast throws.
					var адамВПлеере = (АдамВПлеере)адам.ОбъектВПлеере;
					// Made once and kept; the subclass follows the group's direction.
					pinsВПлеере = выходы ? (PinsВПлеере)new OutPinsВПлеере(this, адамВПлеере) : new InPinsВПлеере(this, адамВПлеере);
				}
				return pinsВПлеере;
			}
		}

		public IОбъектВДереве ОбъектВРеале
		{
			get { return this; }
		}

		public void добавитьСебяВДерево()
		{
			// The module is the parent in the tree.
			ОбъектВДеревеHelper.добавитьСебяВДерево(адам, this);
		}

		public void убратьСебяИзДерева()
		{
			ОбъектВДеревеHelper.убратьСебяИзДерева(this);
		}

		#endregion

		#region ICollection

		public int Count
		{
			get { return pins.Length; }
		}

		public bool IsSynchronized
		{
			get { return pins.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return pins.SyncRoot; }
		}

		public void CopyTo(Array array, int index)
		{
			pins.CopyTo(array, index);
		}

		public IEnumerator GetEnumerator()
		{
			// Enumerates the НовыйPin objects in index order.
			return pins.GetEnumerator();
		}

		#endregion

		public override string ToString()
		{
			// The group's name is the shared name of inputs or outputs, with no number.
			return выходы ? OutPins.ИМЯ : InPins.ИМЯ;
		}
	}
}
