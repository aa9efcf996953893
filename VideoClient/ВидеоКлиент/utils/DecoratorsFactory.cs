/*
 * Builds the set of marks drawn beside each tree node, chosen by the type of the object the node
 * stands for. Each createDecorators overload either returns the shared Decorators.Empty or nests
 * decorator objects, passing the inner one as the last constructor argument so that a single
 * returned object carries the whole chain. The decorator classes below it read the camera or audio
 * input at the moment a property or Draw is called, so the marks follow the object's current state
 * rather than a copy taken when the chain is built.
 */
using System.Windows.Forms;
using System.Drawing;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.Hardware;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Picks the decorator chain for each tree-node type. The overload is chosen from the
	/// argument's compile-time type, so a caller that holds only the interface type gets the
	/// interface overload.
	/// </summary>
	public class DecoratorsFactory
	{
		/// <summary>
		/// Servers, players and plain video inputs each get one decorator, while cameras with sound
		/// get chains of up to five.
		/// </summary>
		public static Decorators createDecorators(TunneledServer server)
		{
			return new TunneledServerDecorator(server);
		}
		public static Decorators createDecorators(НеподключённыйСервер сервер)
		{
			return new ДекораторНеподключённогоСервера(сервер);
		}

		public static Decorators createDecorators(НайденныйСервер сервер)
		{
			return new ДекораторНайденногоСервера(сервер);
		}

		public static Decorators createDecorators(Сервер сервер)
		{
			return new ДекораторСервера(сервер);
		}

		public static Decorators createDecorators(Плеер плеер)
		{
			return new ДекораторПлеера(плеер);
		}

		/// <summary>
		/// Returns the shared empty value, so a node typed as this interface gets no decorators of
		/// its own, as with the other interface overloads that return Decorators.Empty.
		/// </summary>
		public static Decorators createDecorators(IСервер сервер)
		{
			return Decorators.Empty;
		}

		public static Decorators createDecorators(ХранилищеВПлеере хранилище)
		{
			return Decorators.Empty;
		}

		public static Decorators createDecorators(IPКамера камера)
		{
			// Decorators are drawn from the inside out: sound, then sound activity, then state,
			// then IP camera.
			return new ДекораторIPКамеры(камера,
				new ДекораторОбъектаССостоянием(камера,
					new ДекораторАктивностиЗвукаНаКамере(камера,
						new ДекораторЗвукаНаIPКамере(камера)
						)));
		}

		public static Decorators createDecorators(IВидеовход камера)
		{
			return new ДекораторОбъектаССостоянием(камера);
		}

		public static Decorators createDecorators(ВидеоВПлеере камера)
		{
			// The state layer is given камера.ОбъектВРеале rather than the player wrapper, so the
			// state mark comes from that underlying object while the camera layer reads the
			// wrapper's filter.
			return new ДекораторКамерыВПлеере(камера,
				new ДекораторОбъектаССостояниемВПлеере(камера.ОбъектВРеале)
				);
		}

		public static Decorators createDecorators(КамераСоЗвуком камера)
		{
			return new ДекораторОбъектаССостоянием(камера,
				new ДекораторАктивностиЗвукаНаКамере(камера,
					new ДекораторЗвукаНаКамере(камера)
					));
		}

		public static Decorators createDecorators(КамераСоЗвукомВПлеере камера)
		{
			// This is the КамераСоЗвуком chain of state, sound activity and sound, with the state
			// layer switched to its in-player form on ОбъектВРеале and then wrapped in the player
			// camera and player sound layers.
			return new ДекораторЗвукаНаКамереВПлеере(камера,
				new ДекораторКамерыВПлеере(камера, 
					new ДекораторОбъектаССостояниемВПлеере(камера.ОбъектВРеале,
						new ДекораторАктивностиЗвукаНаКамере(камера,
							new ДекораторЗвукаНаКамере(камера)
							))));
		}

		public static Decorators createDecorators(КамераСоЗвукомВХранилище камера)
		{
			// Unlike the КамераСоЗвуком chain, this one has no sound-activity layer, only state
			// and the sound mark.
			return new ДекораторОбъектаССостоянием(камера,
				new ДекораторЗвукаНаКамере(камера)
				);
		}

		public static Decorators createDecorators(IАудиоустройство звук)
		{
			return new ДекораторОбъектаССостоянием(звук,
				new ДекораторАктивностиАудиоустройства(звук)
				);
		}

		public static Decorators createDecorators(ЗвукВПлеере звук)
		{
			// Player audio gets a simple filter layer on the outside, the player state layer on
			// ОбъектВРеале, and the audio activity layer innermost.
			return new ДекораторОбъектаСПростымФильтром(звук,
				new ДекораторОбъектаССостояниемВПлеере(звук.ОбъектВРеале,
					new ДекораторАктивностиАудиоустройства(звук)
					));
		}

		public static Decorators createDecorators(IЖурнал журнал)
		{
			return Decorators.Empty;
		}

		public static Decorators createDecorators(ЖурналВПлеере журнал)
		{
			return new ДекораторОбъектаСПростымФильтром(журнал);
		}

		public static Decorators createDecorators(IIODevices ioDevices)
		{
			return Decorators.Empty;
		}

		public static Decorators createDecorators(IODevicesВПлеере ioDevices)
		{
			// Player I/O devices and player controllers use the complex filter decorator, while
			// the player journal, contact and loop use the simple one.
			return new ДекораторОбъектаСоСложнымФильтром(ioDevices);
		}

		public static Decorators createDecorators(IЛюбойКонтакт pin)
		{
			return Decorators.Empty;
		}

		public static Decorators createDecorators(ЛюбойКонтактВПлеере контакт)
		{
			return new ДекораторОбъектаСПростымФильтром(контакт);
		}

		public static Decorators createDecorators(IШлейф шлейф)
		{
			return Decorators.Empty;
		}

		public static Decorators createDecorators(ШлейфВПлеере шлейф)
		{
			return new ДекораторОбъектаСПростымФильтром(шлейф);
		}

		public static Decorators createDecorators(IPins pins)
		{
			return Decorators.Empty;
		}

		public static Decorators createDecorators(IГруппаШлейфов группаШлейфов)
		{
			return Decorators.Empty;
		}

		public static Decorators createDecorators(IКонтроллёр контроллёр)
		{
			return new ДекораторОбъектаССостоянием(контроллёр);
		}

		public static Decorators createDecorators(КонтроллерВПлеере контроллёр)
		{
			return new ДекораторОбъектаСоСложнымФильтром(контроллёр);
		}
	}

	/// <summary>
	/// Декоратор камеры в архиве
	/// </summary>
	public class ДекораторКамерыВПлеере : ArchiveDecorators
	{
		private ВидеоВПлеере камера;

		/// <summary>
		/// Computed on each read from the camera's current filter. For example, Движение gives red
		/// and blue, Всё gives red, green and blue, and any other value except Ничего gives red
		/// only.
		/// </summary>
		public override FilterDecorators FilterDecorators
		{
			get
			{
				if (камера.ФильтрКамеры == ФильтрКамерыEnum.Ничего)
					return FilterDecorators.Ничего;
				// Any active filter includes red. Motion adds blue, and All adds green and blue.
				FilterDecorators result = FilterDecorators.ФильтрЧастьКрасный;
				if (камера.ФильтрКамеры == ФильтрКамерыEnum.Движение)
					result |= FilterDecorators.ФильтрЧастьСиний;
				else
					if (камера.ФильтрКамеры == ФильтрКамерыEnum.Всё)
						result |= FilterDecorators.ФильтрЧастьЗелёный | FilterDecorators.ФильтрЧастьСиний;
				return result;
			}
		}

		/// <summary>
		/// Ends the chain with Decorators.Empty when nothing else is to be wrapped.
		/// </summary>
		public ДекораторКамерыВПлеере(ВидеоВПлеере камера) : this(камера, Decorators.Empty) { }
		public ДекораторКамерыВПлеере(ВидеоВПлеере камера, Decorators otherDecorators)
			: base(otherDecorators)
		{
			this.камера = камера;
		}
	}

	/// <summary>
	/// Декоратор камеры co звуком
	/// </summary>
	public class ДекораторЗвукаНаКамере : Decorators
	{
		/// <summary>
		/// Protected so that derived decorators can reach the same camera.
		/// </summary>
		protected IКамераСоЗвуком камераСоЗвуком;

		public ДекораторЗвукаНаКамере(IКамераСоЗвуком камераСоЗвуком)
		{
			this.камераСоЗвуком = камераСоЗвуком;
		}

		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			// The sound mark is drawn only if the audio input is on and can be connected.
			if (камераСоЗвуком.Аудиовход.Состояние == ВклВыклType.Вкл && камераСоЗвуком.Аудиовход.МожемПодключиться)
				drawHelper.DrawSecondarySound(node, g);
		}
	}

	/// <summary>
	/// Декоратор IP-камеры co звуком
	/// </summary>
	public class ДекораторЗвукаНаIPКамере : Decorators
	{
		protected IIPКамера ipКамера;

		public ДекораторЗвукаНаIPКамере(IIPКамера ipКамера)
		{
			this.ipКамера = ipКамера;
		}

		/// <summary>
		/// The &amp;&amp; order means Аудиовход is read only when ПоддерживаемЗвук is true.
		/// </summary>
		public override void Draw(TreeNode node, Graphics g, DecoratorsDrawHelper drawHelper)
		{
			// Also requires the IP camera to support sound before its audio input is looked at.
			if (ipКамера.ПоддерживаемЗвук && ipКамера.Аудиовход.Состояние == ВклВыклType.Вкл && ipКамера.Аудиовход.МожемПодключиться)
				drawHelper.DrawSecondarySound(node, g);
		}
	}
}
