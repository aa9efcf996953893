using System;
using System.Collections.Generic;

namespace ВидеоКлиент.UI
{
	/// <summary>
	/// Распределяет запросы об отображении объектов конфигурации по презентерам. Одному объекту может соответствовать несколько отображений(презентеров).
	/// </summary>
	public class PresentersManager : ВидеоКлиент.Imp.IФабрикаОтображений
	{
		readonly ВидеоКлиент.Imp.IУправление управление;
		readonly Func<bool> включенАрхивныйВид;
		readonly List<IPresenter> presenters;

		public PresentersManager(ВидеоКлиент.Imp.IУправление управление, Func<bool> включенАрхивныйВид, params IPresenter[] presenters)		
		{
			this.управление = управление;
			this.включенАрхивныйВид = включенАрхивныйВид;
			this.presenters = new List<IPresenter>(presenters);
		}

		void ВидеоКлиент.Imp.IФабрикаОтображений.ИзменениеСвойствОбъекта(ВидеоКлиент.Imp.IОбъектВДереве sender, string свойство)
		{
			presenters.ForEach(p => p.ИзменениеСвойствОбъекта(sender, свойство));
		}

		public bool ВключенАрхивныйВид
		{
			get { return включенАрхивныйВид(); }
		}

		/// <summary>
		/// Убрать отображение для объекта конфигурации.
		/// </summary>
		void ВидеоКлиент.Imp.IФабрикаОтображений.убратьОтображение(ВидеоКлиент.Imp.IОбъектВДереве объект)
		{
			// Nothing is removed for an object that was never displayed; clearing the controller
			// afterwards lets a later create build a fresh display.
			if (объект.управлениеОтображением == null) return;
			presenters.ForEach(p => p.убратьОтображение(объект));
			объект.управлениеОтображением = null;
		}

		void ВидеоКлиент.Imp.IФабрикаОтображений.EnsureVisible(ВидеоКлиент.Imp.IОбъектВДереве объект)
		{
			presenters.ForEach(p => p.EnsureVisible(объект));
		}

		void ВидеоКлиент.Imp.IФабрикаОтображений.создатьОтображение(ВидеоКлиент.Imp.IОбъектВДереве объект)
		{
			// An object that already has a display, itself or as its counterpart of this mode (which
			// gets the display below), is refreshed rather than given a second display.
			if (объект.управлениеОтображением != null || (ВключенАрхивныйВид ? объект.ОбъектВПлеере : объект.ОбъектВРеале).управлениеОтображением != null)
			{
				объект.Refresh();
				return;
			}

			// The mode is read at creation time, so the display goes to the player or live
			// counterpart, not to the object passed in.
			if (ВключенАрхивныйВид)
			{
				объект = объект.ОбъектВПлеере;
			}
			else
			{
				объект = объект.ОбъектВРеале;
			}
			// The display controller is set before the presenters run, and removal later checks
			// for it to decide whether anything needs removing.
			объект.управлениеОтображением = new ВидеоКлиент.Imp.УправлениеОтображением(this, управление);
			presenters.ForEach(p => p.создатьОтображение(объект));
		}

		/// <summary>
		/// Отображение добавяет объект в дерево объектов
		/// </summary>
		void ВидеоКлиент.Imp.IФабрикаОтображений.добавитьОбъектВДерево(ВидеоКлиент.Imp.IОбъектВДереве parent, ВидеоКлиент.Imp.IОбъектВДереве объект)
		{
			// Only objects that already have a display are passed to the presenters: the counterpart
			// создатьОтображение gave it to in this mode, when the object itself has none.
			if (объект.управлениеОтображением == null)
				объект = ВключенАрхивныйВид ? объект.ОбъектВПлеере : объект.ОбъектВРеале;
			if (объект?.управлениеОтображением == null) return;
			presenters.ForEach(p => p.добавитьОбъектВДерево(parent, объект));
		}
	}
}
