/*
 * Presents a contact group as the player sees it: the contacts of a wrapped group, each mapped to
 * its ОбъектВПлеере, followed by contacts created here when a state byte shows activity on a bit
 * that no known contact covers. изменитьСостояние drives the flow. It pushes the byte to every
 * contact, then runs discovery against the byte kept from the previous call, then reports the
 * closed contacts through RecognitionState. Indexing, Count and enumeration treat both sources as
 * one sequence, with the wrapped contacts first.
 */
using System;
using System.Collections;
using System.ComponentModel;
using vi;
using ВидеоКлиент.utils;
using System.Windows.Forms;

namespace ВидеоКлиент.Imp.Hardware
{
	public class ГруппаКонтактовВПлеере : IГруппаКонтактов
	{
		private IODevicesВПлеере ioDevices;
		private IГруппаКонтактов группаКонтактов;

		/// <summary>
		/// Invoked at the end of изменитьСостояние only when at least one contact reached a defined
		/// state with a filter other than Ничего.
		/// </summary>
		public Action<IODevicesВПлеере, СобытиеВводаВывода> RecognitionState { get; set; }

		public event CollectionChangeEventHandler CollectionChanged;
		
		private NamedObject новыеКонтакты_SyncRoot = new NamedObject("ГруппаКонтактовВПлеере.новыеКонтакты_SyncRoot");
		private ArrayList новыеКонтакты = new ArrayList();

		/// <summary>
		/// The state byte from the previous изменитьСостояние call, or -1 before any call and after
		/// сброситьСостояние; -1 makes discovery skip change detection.
		/// </summary>
		private short пердыдущееСостояние = -1;

		public ГруппаКонтактовВПлеере(IODevicesВПлеере ioDevices, IГруппаКонтактов группаКонтактов)
		{
			this.ioDevices = ioDevices;
			this.группаКонтактов = группаКонтактов;
		}

		public КонтактВПлеере this[int index]
		{
			get 
			{
				if (index < 0)
					throw new ArgumentException();
				// Indices below the wrapped Count map to wrapped contacts and the next
				// новыеКонтакты.Count indices map to created ones, e.g. 3 wrapped and 2 new give
				// valid indices 0 to 4.
				if (index < группаКонтактов.Count)
					return (КонтактВПлеере)группаКонтактов[index].ОбъектВПлеере;
				else if (index < группаКонтактов.Count + новыеКонтакты.Count)
					return (КонтактВПлеере)новыеКонтакты[index - группаКонтактов.Count];
				else
					throw new ArgumentException();
			}
		}

		public uint МаскаКонтактов
		{
			get
			{
				uint маска = 0;
				foreach (КонтактВПлеере el in this)
					маска |= (1u << el.ПорядковыйНомер);
				return маска;
			}
		}

		public void сброситьСостояние()
		{
			пердыдущееСостояние = -1;
			foreach (КонтактВПлеере el in this)
			{
				el.СостояниеНеопределено = true;
			}
		}

		public void изменитьСостояние(byte state, DateTime time)
		{
			// The list is created on first Add only, so IsValueCreated later tells whether
			// anything needs reporting.
			Lazy<System.Collections.Generic.List<ЛюбойКонтактВПлеере>> неопределённые = new Lazy<System.Collections.Generic.List<ЛюбойКонтактВПлеере>>();
			Action<ЛюбойКонтактВПлеере> onAddHandler = delegate(ЛюбойКонтактВПлеере sender)
			{
				if (sender.Фильтр == ФильтрПростойEnum.Ничего)
					return;
				неопределённые.Value.Add(sender);
				if (sender.управлениеОтображением == null)
					sender.добавитьСебяВДерево();
				else
					sender.Refresh();
			};

			foreach (КонтактВПлеере el in this)
			{
				// The handler is attached only around this one call, so it collects just the
				// contacts whose state this byte defines.
				el.СостояниеОпределено += onAddHandler;
				el.изменитьСостояние((short)state, time, state);
				el.СостояниеОпределено -= onAddHandler;
			}

			обнаружениеНовыхКонтактов(state, time, onAddHandler, false);

			// While the group is still empty, a forced pass creates a contact for each of the four
			// low bits, whether or not the byte changed.
			if (Count == 0) // будет добавлен новый контакт, если нам его не показали ранее
				обнаружениеНовыхКонтактов(state, time, onAddHandler, true);

			if (неопределённые.IsValueCreated)
			{
				string содержимое = string.Empty;
				foreach (КонтактВПлеере контакт in неопределённые.Value)
				{
					// Only contacts whose Состояние is true are listed as closed; if there are
					// none, the text says all are open.
					if (контакт.Состояние == true)
						содержимое += контакт + ", ";
				}

				string текст = string.Empty;
				if (содержимое.Length > 0)
					текст = ioDevices + " замкнуты: " + содержимое.TrimEnd(',', ' ');
				else
					текст = ioDevices + " разомкнуты: все";

				СобытиеВводаВыводаВПлеере_ГруппаКонтактов e = new СобытиеВводаВыводаВПлеере_ГруппаКонтактов(state, текст,
					ТипСобытияEnum.Информация, ioDevices.Маркер, ioDevices.Сервер, time);
				if (RecognitionState != null)
					RecognitionState(ioDevices, e);
			}
		}

		public void удалитьНовыеКонтакты()
		{
			using (TimedLock.Lock(новыеКонтакты_SyncRoot))
			{
				foreach (КонтактВПлеере el in новыеКонтакты)
				{
					el.убратьСебяИзДерева();
					el.Dispose();
				}
				новыеКонтакты.Clear();
			}
		}

		private void обнаружениеНовыхКонтактов(byte state, DateTime time, Action<ЛюбойКонтактВПлеере> onAddHandler, bool forceCreation)
		{
			try
			{
				// Without a previous byte there is nothing to compare, so only the forced pass
				// goes on; the finally block still records this byte for the next call.
				if (пердыдущееСостояние < 0 && !forceCreation)
					return;

				// Changed bits, e.g. previous 0x05 and state 0x03 give 0x06, so bits 1 and 2 are
				// candidates; the forced pass marks every bit.
				int изменения = forceCreation ? Int32.MaxValue : пердыдущееСостояние ^ state;
				int обнаруженные = 0;
				foreach (КонтактВПлеере el in this)
				{
					обнаруженные |= (1 << el.ПорядковыйНомер);
				}
				int маска = 0x01;
				// Only the four low bits are examined, and a candidate bit becomes a contact only
				// if no current contact already has that number.
				for (int i = 0; i < 4; ++i)
				{
					if ((изменения & маска) != 0 && (обнаруженные & маска) == 0)
					{
						КонтактВПлеере контакт = new КонтактВПлеере(new НовыйКонтакт(ioDevices.IODevices, i));

						настроитьФильтрИТревогу(контакт);

						// No handler is subscribed to this new contact, so onAddHandler is invoked
						// explicitly below to include it in the report.
						контакт.изменитьСостояние((short)state, time, state);

						добавитьКонтактВДерево(контакт);
						using (TimedLock.Lock(новыеКонтакты_SyncRoot))
						{
							новыеКонтакты.Add(контакт);
						}

						onAddHandler(контакт);

						if (CollectionChanged != null)
							CollectionChanged(this, new CollectionChangeEventArgs(System.ComponentModel.CollectionChangeAction.Add, контакт));
					}
					маска <<= 1;
				}
			}
			finally
			{
				пердыдущееСостояние = state;
			}
		}

		private void настроитьФильтрИТревогу(КонтактВПлеере контакт)
		{
			if (ioDevices.управлениеОтображением != null)
				ioDevices.управлениеОтображением.управление.подписатьсяНаИзменениеФильтров(контакт);
			контакт.Фильтр = ФильтрПростойEnum.Всё;
		}

		private void добавитьКонтактВДерево(КонтактВПлеере контакт)
		{
			if (ioDevices.управлениеОтображением == null)
				return;

			IФабрикаОтображений фабрика = ioDevices.управлениеОтображением.фабрикаОтображений;
			фабрика.создатьОтображение(контакт);
			фабрика.добавитьОбъектВДерево(ioDevices, контакт);
		}

		#region ICollection and IEnumerator implementation

		public bool IsSynchronized
		{
			get { return true; }
		}

		public int Count
		{
			get { return группаКонтактов.Count + новыеКонтакты.Count; }
		}

		public void CopyTo(System.Array array, int index)
		{
			группаКонтактов.CopyTo(array, index);
			новыеКонтакты.CopyTo(array, index + группаКонтактов.Count);
		}

		public object SyncRoot
		{
			get { return this; }
		}

		public IEnumerator GetEnumerator()
		{
			return new ГруппаКонтактовВПлеереEnumerator(this);
		}

		IКонтакт IГруппаКонтактов.this[int index]
		{
			get { return this[index]; }
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion
	}

	public class ГруппаКонтактовВПлеереEnumerator : IEnumerator, IDisposable
	{
		private ГруппаКонтактовВПлеере контакты;
		private Boolean коллекцияИзменена = false;
		public ГруппаКонтактовВПлеереEnumerator(ГруппаКонтактовВПлеере контакты)
		{
			this.контакты = контакты;
			контакты.CollectionChanged += контакты_CollectionChanged;
		}

		#region IEnumerator Members

		public void Reset()
		{
			index = -1;
			коллекцияИзменена = false;
		}

		public object Current
		{
			get
			{
				if (index >= 0 && index < контакты.Count)
					return контакты[index];
				else
					throw new System.InvalidOperationException("index вне диапазона массива");
			}
		}

		int index = -1;

		public Boolean MoveNext()
		{
			if (коллекцияИзменена)
			{
				Dispose();
				throw new InvalidOperationException("Коллекция была изменена");
			}
			index++;
			if (index >= контакты.Count)
			{
				Dispose();
				return false;
			}
			else
				return true;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			контакты.CollectionChanged -= контакты_CollectionChanged;
		}

		#endregion

		/// <summary>
		/// Only non-Add changes invalidate the enumeration; because MoveNext compares the index
		/// with the live Count, appended contacts are simply reached later.
		/// </summary>
		private void контакты_CollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			if (e.Action != System.ComponentModel.CollectionChangeAction.Add)
				коллекцияИзменена = true;
		}
	}
}
