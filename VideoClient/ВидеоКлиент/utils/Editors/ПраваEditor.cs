/*
 * Trackbar editors for access-right levels, one subclass per kind of right.
 * предварительныеДействияСОбъектом gathers the edited objects into a shared list, and both
 * настроитьКонтрол and возвратЗначения rely on that list being filled. настроитьКонтрол narrows
 * the 1 to 11 range using each object's access level and related rights, and starts from the
 * highest current value. On return, dependent rights of every listed object may be adjusted before
 * a Права of the edited kind is created. Subclasses choose which right is read and created and how
 * other rights follow.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;

namespace ВидеоКлиент.utils.Editors
{
	public abstract class ПраваEditor : RealTimeEditor
	{
		/// <summary>
		/// Filled anew on each предварительныеДействияСОбъектом call and read by the later steps.
		/// </summary>
		protected ArrayList объекты = new ArrayList();
		
		protected abstract int получитьЗначение(IДоступ права);
		protected abstract Права создатьПрава(int value);
		
		protected override void настроитьКонтрол(Control контрол, int значение)
		{
			var трекбар = (myTrackBar)контрол;
			// The range starts at 1 to 11; min and max are narrowed below, for example objects
			// with access levels 8 and 6 give max 6.
			трекбар.TrackBar.SetRange(1,11);
			трекбар.TrackBar.TickFrequency = 1;
			
			int min = 1;
			int max = 11;
			
			foreach(IОбъектСУровнемДоступа объект in объекты)
			{
				max = Math.Min(max, объект.Уровень_доступа);
				// The start value is raised to the highest current right of this kind among all
				// objects.
				значение = Math.Max(значение, получитьЗначение(объект.Права));
				// For the settings editor the minimum is at least each object's connection right,
				// so connection 3 gives min 3.
				if(this is ПраваНастройкиEditor)
					min = Math.Max(min, (int)(объект.Права.Подключение));
				if(this is ПраваВоспроизведенияАрхиваEditor || this is ПраваУправленияEditor)//для этих прав не ровняться на настройку и подключение родителей
				{
					min = Math.Max(min, (int)(объект.Права.Подключение));
					min = Math.Max(min, дополнительныеОграниченияСнизу(объект));

					// Archive playback and control are also capped by the object's own settings
					// right.
					max = Math.Min(max, (int)(объект.Права.Настройка));
				}
				
				// A dependent object is also capped by its parent's settings right and floored by
				// its parent's right of the same kind.
				if(объект.Права is ДоступЗависимогоОбъекта)
				{
					max = Math.Min(max, (int)((((ДоступЗависимогоОбъекта)(объект.Права)).ПраваРодителя).Настройка));
					min = Math.Max(min, получитьЗначение(((ДоступЗависимогоОбъекта)(объект.Права)).ПраваРодителя));
				}
			}
			трекбар.min = min;
			трекбар.max = max;
			трекбар.Value = значение;
		}
		
		protected virtual int дополнительныеОграниченияСнизу(IОбъектСУровнемДоступа объект)
		{
			return 0;
		}

		protected override void предварительныеДействияСОбъектом(object obj)
		{
			объекты.Clear();
			System.Array массив = obj as System.Array;
			if(массив != null)
			{
				foreach(object o in массив)
					if(o is IДоступ)
						объекты.Add(((IДоступ)o).Объект);
					else if(o is IОбъектСУровнемДоступа)
						объекты.Add((IОбъектСУровнемДоступа)o);
			}
			else
			{
				if(obj is IДоступ)
					объекты.Add(((IДоступ)obj).Объект);
				else if(obj is IОбъектСУровнемДоступа)
					объекты.Add((IОбъектСУровнемДоступа)obj);
			}
		}
		
		protected override bool приведениеТипа(object obj, ref int value)
		{
			// Values that are not Права read as 0, and the conversion always reports success.
			value = (obj is Права) ? (int)(Права)obj : 0;
			return true;
		}

		protected override object возвратЗначения(Control контрол)
		{
			int value = (int)base.возвратЗначения(контрол);
			// Dependent rights are adjusted on the listed objects before the new right is built.
			скорректироватьПраваЗависимыеОтРедактируемых(value);
			return создатьПрава((int)value);
		}

		protected virtual void скорректироватьПраваЗависимыеОтРедактируемых(int value)
		{}
	}
	
	public class ПраваПодключенияEditor : ПраваEditor
	{

		protected override int получитьЗначение(IДоступ права)
		{
			return (int)права.Подключение;
		}

		protected override Права создатьПрава(int value)
		{
			return new ПраваНаПодключение((int)value);
		}

		protected override void скорректироватьПраваЗависимыеОтРедактируемых(int подключение)
		{
			foreach(IОбъектСУровнемДоступа объект in объекты)
			{
				// Raising connection lifts the other rights to at least its level; for example,
				// connection 5 with settings 3 sets settings to 5.
				if((int)(объект.Права.Настройка) < подключение) объект.Права.Настройка = (ПраваНаНастройку)подключение;
				if((int)(объект.Права.Воспроизведение_Архива) < подключение) объект.Права.Воспроизведение_Архива = (ПраваНаПросмотрАрхива)подключение;
				if((int)(объект.Права.Управление) < подключение) объект.Права.Управление = (ПраваНаУправление)подключение;
			}
		}
	}
	
	public class ПраваНастройкиEditor : ПраваEditor
	{
		protected override int получитьЗначение(IДоступ права)
		{
			return (int)права.Настройка;
		}
		
		protected override Права создатьПрава(int value)
		{
			return new ПраваНаНастройку((int)value);
		}

		protected override void скорректироватьПраваЗависимыеОтРедактируемых(int настройка)
		{
			foreach(IОбъектСУровнемДоступа объект in объекты)
			{
				// Lowering settings caps archive playback and control at the new level.
				if((int)(объект.Права.Воспроизведение_Архива) > настройка) объект.Права.Воспроизведение_Архива = (ПраваНаПросмотрАрхива)настройка;
				if((int)(объект.Права.Управление) > настройка) объект.Права.Управление = (ПраваНаУправление)настройка;
			}
		}
	}
	
	public class ПраваВоспроизведенияАрхиваEditor : ПраваEditor
	{
		protected override int получитьЗначение(IДоступ права)
		{
			return (int)права.Воспроизведение_Архива;
		}
		
		protected override Права создатьПрава(int value)
		{
			return new ПраваНаПросмотрАрхива((int)value);
		}
	}
	
	public class ПраваУправленияEditor : ПраваEditor
	{
		protected override int получитьЗначение(IДоступ права)
		{
			return (int)права.Управление;
		}
		
		protected override Права создатьПрава(int value)
		{
			return new ПраваНаУправление((int)value);
		}
	}
	
	public class ПраваВоспроизведенияАрхиваНаСервереEditor : ПраваВоспроизведенияАрхиваEditor
	{
		protected override void скорректироватьПраваЗависимыеОтРедактируемых(int воспроизведение)
		{
			foreach(IОбъектСУровнемДоступа объект in объекты)
				if((int)(объект.Права.Управление) < воспроизведение) объект.Права.Управление = (ПраваНаУправление)воспроизведение;
		}
	}
	
	public class ПраваУправленияНаСервереEditor : ПраваУправленияEditor
	{
		protected override int дополнительныеОграниченияСнизу(IОбъектСУровнемДоступа объект)
		{
			// On the server, the control minimum is also at least the object's archive-playback
			// right.
			return (int)(объект.Права.Воспроизведение_Архива);
		}
	}
}
