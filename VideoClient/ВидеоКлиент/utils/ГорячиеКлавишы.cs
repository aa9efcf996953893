/*
 * Maps keyboard keys to actions run when a hot key is pressed. Each action subclass implements
 * вызвать: do nothing, invoke a delegate, fire a numbered event on a server, or pass a view name
 * to a handler. ГорячиеКлавишы is the Keys-to-action table, with cloning and bulk removal of
 * server actions for one host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using vi;

namespace ВидеоКлиент.utils
{
public abstract class СобытиеПоГорячейКлавише
{
	public abstract void вызвать();
}

public class СобытиеПоГорячейКлавишеЗаглушка : СобытиеПоГорячейКлавише
{
	public override void вызвать() { }
}

public class ДействиеПоГорячейКлавише : СобытиеПоГорячейКлавише
{
	private Delegate action;

	/// <summary>
	/// The delegate is later called with no arguments, so it must take no parameters.
	/// </summary>
	public ДействиеПоГорячейКлавише(Delegate action)
	{
		this.action = action;
	}

	public override void вызвать()
	{
		action.DynamicInvoke(null);
	}
}

public class ВызовСобытияНаСервере : СобытиеПоГорячейКлавише
{
	private readonly int id;
	private Domination.Net.NetAddress host;
	public Domination.Net.NetAddress Host { get { return host; } }

	private ВидеоКлиент.Imp.ДиспетчерСерверов диспетчерСерверов;
	private ILogSystem logSystem;

	public ВызовСобытияНаСервере(Domination.Net.NetAddress host, int id, ВидеоКлиент.Imp.ДиспетчерСерверов диспетчерСерверов, ILogSystem logSystem)
	{
		this.host = host;
		this.id = id;
		this.диспетчерСерверов = диспетчерСерверов;
		this.logSystem = logSystem;
	}

	/// <summary>
	/// Looks the host up among servers that are connecting or connected. If it is missing or not
	/// ready, the failure is logged as an error event and nothing is sent.
	/// </summary>
	public override void вызвать()
	{
		ВидеоКлиент.Imp.Сервер сервер =
			диспетчерСерверов.найти(host,
				ВидеоКлиент.Imp.СостоянияСерверов.Подключаемый |
				ВидеоКлиент.Imp.СостоянияСерверов.Подключённый) as ВидеоКлиент.Imp.Сервер;
		if (сервер == null)
		{
			_msg("сервер не найден");
			return;
		}

		if (!сервер.Готов)
		{
			_msg("сервер не готов");
			return;
		}

		сервер.вызватьСобытие(id);
	}

	private void _msg(string причина)
	{
		string str = "Не могу вызвать событие на сервере \"" + host + "\" : " + причина + ".";
		logSystem.log_добавитьСобытие(new Событие(str, ТипСобытияEnum.Error));
	}
}

public class ОткрытиеВида : СобытиеПоГорячейКлавише
{
	private string имяВида;
	private ОткрытиеВидаHandler handler;
	public string ИмяВида { get { return имяВида; } }

	public ОткрытиеВида(string имяВида, ОткрытиеВидаHandler handler)
	{
		this.имяВида = имяВида;
		this.handler = handler;
	}

	/// <summary>
	/// A null handler makes the call a no-op.
	/// </summary>
	public override void вызвать() {
		if (handler != null)
			handler(имяВида);
	}
}

public class ГорячиеКлавишы : DictionaryBase
{
	public ГорячиеКлавишы()
	{}

	/// <summary>
	/// A shallow copy: the new table shares the same action objects. Add throws if a key repeats,
	/// which cannot happen when copying from a dictionary.
	/// </summary>
	public ГорячиеКлавишы Clone()
	{
		ГорячиеКлавишы key = new ГорячиеКлавишы();
		foreach (DictionaryEntry entry in this.Dictionary)
		{
			key.Add((Keys)entry.Key, (СобытиеПоГорячейКлавише)entry.Value);
		}

		return key;
	}

	public СобытиеПоГорячейКлавише this[Keys key]
	{
        // Returns null for an unbound key instead of throwing.
        get { return (СобытиеПоГорячейКлавише)this.Dictionary[key]; }
		// Assignments to Keys.None are silently dropped, so None never becomes a hot key.
		set { if (key != System.Windows.Forms.Keys.None) this.Dictionary[key] = value; }
	}

	public ICollection Keys
	{
		get { return this.Dictionary.Keys; }
	}

	public ICollection Values
	{
		get { return this.Dictionary.Values; }
	}

	public void Add(Keys key, СобытиеПоГорячейКлавише value)
	{
		this.Dictionary.Add(key, value);
	}

	public bool Contains(Keys key)
	{
		return this.Dictionary.Contains(key);
	}

	public void Remove(Keys key)
	{
		this.Dictionary.Remove(key);
	}

	/// <summary>
	/// Drops every server-event binding whose host, converted to Host, equals the given one. Keys
	/// are gathered first and removed afterwards, because removing entries while enumerating the
	/// dictionary would break the enumeration.
	/// </summary>
	public void Remove(Domination.Net.Host host)
	{
		ArrayList list = new ArrayList();
		foreach (DictionaryEntry entry in this.Dictionary)
		{
			ВызовСобытияНаСервере al = entry.Value as ВызовСобытияНаСервере;
			if (al != null && (Domination.Net.Host)al.Host == host)
				list.Add(entry.Key);
		}
		foreach (object obj in list)
		{
			this.Dictionary.Remove(obj);
		}
	}
}
}
