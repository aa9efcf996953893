/*
 * Draws and toggles the checkbox-like bool fields of an object's security policy, one editor
 * subclass per permission. Painting and editing both first compute a field state. The field is
 * hidden when the user's access level is below the permission's protection level or below the
 * server's connection right. Otherwise it is on or off when the connection and server-permission
 * checks pass, and inactive when they fail. Subclasses supply the protection level and the
 * server-permission test, and some replace the object whose rights are read or the connection
 * check. EditValue flips the bool only in the on or off states.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors
{
	public abstract class ПолитикаБезопасностиОбъектаMembersEditor : CheckBoxPaintedEditor
	{
		/// <summary>
		/// A service that the descriptor context may supply; when it is absent, the user's level
		/// defaults to 1.
		/// </summary>
		public interface IУровеньДоступаПользователяService
		{
			int УровеньДоступаПользователя { get; }
		}
		
		/// <summary>
		/// Невидимо means nothing is drawn and clicks are ignored; Неактивно means the box is drawn
		/// inactive and clicks are ignored.
		/// </summary>
		private enum СостояниеПоля { Невидимо, Неактивно, Вкл, Выкл }
		
		protected abstract int получитьУровеньЗащиты(IДоступ праваСобственные, IДоступ праваСервера);
		protected abstract bool соответствующееРазрешениеНаСервере(IПолитикаБезопасностиОбъектаДляНастройки политика);
				
		public override void PaintValue(PaintValueEventArgs e)
		{
			СостояниеПоля состояние = получитьСостояние(e.Context, (bool)(e.Value));
			if (состояние == СостояниеПоля.Невидимо) return;
			
			// Each reachable state overwrites this initial ButtonState.All, because Невидимо has
			// already returned.
			ButtonState checkState = ButtonState.All;
			if (состояние == СостояниеПоля.Неактивно)
					checkState = ButtonState.Inactive;
			else if (состояние == СостояниеПоля.Вкл)
					checkState = ButtonState.Checked;
			else if (состояние == СостояниеПоля.Выкл)
					checkState = ButtonState.Normal;
			
			Rectangle rect = e.Bounds;
			// Shrinks the box by one pixel on each side, so a 16x16 cell becomes a 14x14 box at
			// offset 1,1.
			rect.Inflate(-1, -1);
			if(rect.Width <= 0 || rect.Height <= 0) return;// чтобы controlPaint не кидал исключения
			ControlPaint.DrawCheckBox(e.Graphics, rect, checkState);
		}
		
		private СостояниеПоля получитьСостояние(ITypeDescriptorContext context, bool value)
		{
			// The cast requires context.Instance to implement the policy interface; any other
			// instance throws.
			var объект = (IПолитикаБезопасностиОбъектаДляНастройки)(context.Instance);
			int уровеньЗащиты = 1;
			var serv = (IУровеньДоступаПользователяService)(context.GetService(typeof(IУровеньДоступаПользователяService)));
			if(serv != null)
				уровеньЗащиты = serv.УровеньДоступаПользователя;
			
			// Example for the connection editor: user level 3, object connection right 2, server
			// connection right 5 gives a protection level of max(2,5)=5, and since 3<5 the field
			// is hidden.
			if(уровеньЗащиты < получитьУровеньЗащиты(получитьОбъект(объект).Права, объект.Сервер.Права)
			   || уровеньЗащиты < (int)(объект.Сервер.Права.Подключение))
				return СостояниеПоля.Невидимо;
			
			// The field is editable only when the virtual connection and permission check passes;
			// its value then decides on or off.
			if(естьПодключениеУНасИРазрешениеНаСервере(объект))
			{
				if(!value) return СостояниеПоля.Выкл;
				return СостояниеПоля.Вкл;
			}
			return СостояниеПоля.Неактивно;
		}
		/// <summary>
		/// By default rights are read from the policy's own object; subordinate-object editors
		/// substitute the subordinate's object.
		/// </summary>
		protected virtual IОбъектСУровнемДоступа получитьОбъект(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			return политика.Объект;
		}
		
		/// <summary>
		/// Requires the server policy's connection flag. The object's own connection flag counts
		/// only when the policy depends on connection. Server-level policies skip the
		/// per-permission server test.
		/// </summary>
		protected virtual bool естьПодключениеУНасИРазрешениеНаСервере(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			if(!политика.ПолитикаСервера.Подключение)
				return false;
			
			var подключениеОбъекта = !политика.ЗависимостьОтПодключения || политика.Подключение;
			
			if(политика is ПолитикаБезопасностиОбъектаДляСервера)
				return подключениеОбъекта;
			else
				return подключениеОбъекта && соответствующееРазрешениеНаСервере(политика);
		}
		
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	    {
	    	// A null value yields false instead of being toggled.
	    	if(value == null)
	    		return false;
			СостояниеПоля состояние = получитьСостояние(context, (bool)value);
	    	if(состояние == СостояниеПоля.Невидимо || состояние == СостояниеПоля.Неактивно)
	    		return value;
	    	// Reached only in the on or off state, where a click inverts the stored bool.
	    	return !(bool)value;
	    }
	}
	
	/// <summary>
	/// The connection editor ignores the object's own connection flag: server policies are always
	/// on or off, and other policies follow the server's connection permission.
	/// </summary>
	public class ПолитикаБезопасностиОбъекта_ПодключениеEditor
		: ПолитикаБезопасностиОбъектаMembersEditor
	{
		protected override int получитьУровеньЗащиты(IДоступ праваСобственные, IДоступ праваСервера)
		{
			return Math.Max((int)(ВидеоКлиент.Imp.Права)праваСобственные.Подключение, (int)(ВидеоКлиент.Imp.Права)праваСервера.Подключение);
		}

		protected override bool соответствующееРазрешениеНаСервере(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			return политика.ПолитикаСервера.Подключение;
		}
		
		protected override bool естьПодключениеУНасИРазрешениеНаСервере(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			if(политика is ПолитикаБезопасностиОбъектаДляСервера)
				return true;
			else
				return соответствующееРазрешениеНаСервере(политика);
		}
	}
	
	public class ПолитикаБезопасностиОбъекта_НастройкаEditor
		: ПолитикаБезопасностиОбъектаMembersEditor
	{
		protected override int получитьУровеньЗащиты(IДоступ праваСобственные, IДоступ праваСервера)
		{
			return Math.Max((int)(ВидеоКлиент.Imp.Права)праваСобственные.Настройка, (int)(ВидеоКлиент.Imp.Права)праваСервера.Настройка);
		}

		protected override bool соответствующееРазрешениеНаСервере(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			return политика.ПолитикаСервера.Настройка;
		}
	}
	
	public class ПолитикаБезопасностиОбъекта_Воспроизведение_АрхиваEditor
		: ПолитикаБезопасностиОбъектаMembersEditor
	{
		protected override int получитьУровеньЗащиты(IДоступ праваСобственные, IДоступ праваСервера)
		{
			return Math.Max((int)(ВидеоКлиент.Imp.Права)праваСобственные.Воспроизведение_Архива, (int)(ВидеоКлиент.Imp.Права)праваСервера.Воспроизведение_Архива);
		}

		protected override bool соответствующееРазрешениеНаСервере(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			return политика.ПолитикаСервера.Воспроизведение_Архива;
		}
	}
	
	public class ПолитикаБезопасностиОбъекта_УправлениеEditor
		: ПолитикаБезопасностиОбъектаMembersEditor
	{
		/// <summary>
		/// Control depends only on the object's own rights, so the server's control right does not
		/// raise the protection level.
		/// </summary>
		protected override int получитьУровеньЗащиты(IДоступ праваСобственные, IДоступ праваСервера)
		{
			return (int)(ВидеоКлиент.Imp.Права)праваСобственные.Управление;
		}

		protected override bool соответствующееРазрешениеНаСервере(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			return true;//для управления зависимость от сервера не определяется, она лишь зависит от наличия права воспроизведения архива
		}
		
		/// <summary>
		/// For a server policy, control is editable only while archive playback is allowed. Other
		/// policies use the base rule, with the server test always true.
		/// </summary>
		protected override bool естьПодключениеУНасИРазрешениеНаСервере(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			if(!политика.ПолитикаСервера.Подключение)
				return false;
			if(политика is ПолитикаБезопасностиОбъектаДляСервера)
				return политика.Воспроизведение_Архива;
			else
				return (!политика.ЗависимостьОтПодключения || политика.Подключение) && соответствующееРазрешениеНаСервере(политика);
		}
	}
	
	public class ПолитикаБезопасностиЖурнала_ПодключениеEditor
		: ПолитикаБезопасностиОбъекта_ПодключениеEditor
	{
		/// <summary>
		/// Journal connection also needs the user to reach the server's settings right.
		/// </summary>
		protected override int получитьУровеньЗащиты(IДоступ праваСобственные, IДоступ праваСервера)
		{
			return Math.Max(base.получитьУровеньЗащиты(праваСобственные, праваСервера), (int)(ВидеоКлиент.Imp.Права)праваСервера.Настройка);
		}
	}
	
	public class ПолитикаБезопасностиЖурнала_Воспроизведение_АрхиваEditor
		: ПолитикаБезопасностиОбъекта_Воспроизведение_АрхиваEditor
	{
		protected override int получитьУровеньЗащиты(IДоступ праваСобственные, IДоступ праваСервера)
		{
			// Journal archive playback likewise also needs the user to reach the server's settings
			// right.
			return Math.Max(base.получитьУровеньЗащиты(праваСобственные, праваСервера), (int)(ВидеоКлиент.Imp.Права)праваСервера.Настройка);
		}
	}
	
	public class ПолитикаБезопасностиДляКамерыИлиЗвука_НастройкаEditor
		: ПолитикаБезопасностиОбъекта_НастройкаEditor
	{
		/// <summary>
		/// Only the object's own settings right sets the level. With the server test always true,
		/// only the connection state decides between on or off and inactive.
		/// </summary>
		protected override int получитьУровеньЗащиты(IДоступ праваСобственные, IДоступ праваСервера)
		{
			return (int)(ВидеоКлиент.Imp.Права)праваСобственные.Настройка;
		}
		
		protected override bool соответствующееРазрешениеНаСервере(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			return true;
		}
	}

	/// <summary>
	/// Reads rights from the subordinate policy's object; the cast requires a composite policy.
	/// </summary>
	public abstract class ПолитикаБезопасностиПодчинённогоОбъектаMembersEditor
		: ПолитикаБезопасностиОбъектаMembersEditor
	{
		protected override IОбъектСУровнемДоступа получитьОбъект(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			return ((IПолитикаБезопасностиСоставногоОбъектаДляНастройки)политика)
				.ПолитикаБезопасностиПодчинённогоОбъекта.Объект;
		}
	}
	
	public class ПолитикаБезопасностиПодчинённогоОбъекта_ПодключениеEditor
		: ПолитикаБезопасностиПодчинённогоОбъектаMembersEditor
	{
		protected override int получитьУровеньЗащиты(IДоступ праваСобственные, IДоступ праваСервера)
		{
			return Math.Max((int)(ВидеоКлиент.Imp.Права)праваСобственные.Подключение, (int)(ВидеоКлиент.Imp.Права)праваСервера.Подключение);
		}

		protected override bool соответствующееРазрешениеНаСервере(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			return политика.ПолитикаСервера.Подключение;
		}
	}
	
	public class ПолитикаБезопасностиПодчинённогоОбъекта_Воспроизведение_АрхиваEditor
		: ПолитикаБезопасностиПодчинённогоОбъектаMembersEditor
	{
		/// <summary>
		/// The composite policy and its subordinate policy must both pass. Through virtual
		/// dispatch, the subordinate is checked with this editor's archive-playback server test.
		/// </summary>
		protected override bool естьПодключениеУНасИРазрешениеНаСервере(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			return base.естьПодключениеУНасИРазрешениеНаСервере(политика)
				&& base.естьПодключениеУНасИРазрешениеНаСервере(((IПолитикаБезопасностиСоставногоОбъектаДляНастройки)политика).ПолитикаБезопасностиПодчинённогоОбъекта);
		}
		
		protected override int получитьУровеньЗащиты(IДоступ праваСобственные, IДоступ праваСервера)
		{
			return Math.Max((int)(ВидеоКлиент.Imp.Права)праваСобственные.Воспроизведение_Архива, (int)(ВидеоКлиент.Imp.Права)праваСервера.Воспроизведение_Архива);
		}

		protected override bool соответствующееРазрешениеНаСервере(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			return политика.ПолитикаСервера.Воспроизведение_Архива;
		}
	}
	
	/// <summary>
	/// The protection level is a constant and the server test always fails, so a non-server policy
	/// that is visible is always inactive. A server policy still follows its connection flags.
	/// </summary>
	public class ПолитикаБезопасностиОбъекта_НевидимоEditor
		: ПолитикаБезопасностиОбъектаMembersEditor
	{
		protected override int получитьУровеньЗащиты(IДоступ праваСобственные, IДоступ праваСервера)
		{
			return 120;
		}

		protected override bool соответствующееРазрешениеНаСервере(IПолитикаБезопасностиОбъектаДляНастройки политика)
		{
			return false;
		}
	}
}
