using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using macros;
using packetParser;

namespace ВидеоКлиент.Imp.Макросы
{
	/// <summary>
	/// A macro of the server as the macro editor works on it: its name and id (-1 while it exists
	/// only in the client), its commands, and whether it has changes the server does not have yet.
	/// The commands come from and go to the server as its native commands (TMacros.CommandList).
	/// </summary>
	public class МакросДокумент
	{
		private readonly Сервер сервер;
		private readonly List<КомандаBase> команды = new List<КомандаBase>();
		private string имя;
		private int id;

		public event EventHandler ИзмененоИмя;
		public event МакросИзменёнHandler МакросИзменён;

		public МакросДокумент(Сервер сервер, string имя, int id)
		{
			this.сервер = сервер;
			this.имя = имя;
			this.id = id;
		}

		public int ID
		{
			get { return id; }
		}

		public string Имя
		{
			get { return имя; }
			set
			{
				if (имя == value)
					return;
				имя = value;
				NeedSave = true;
				if (ИзмененоИмя != null)
					ИзмененоИмя(this, EventArgs.Empty);
			}
		}

		public bool NeedSave { get; set; }

		/// <summary>
		/// The editor's commands (КомандаBase), in order.
		/// </summary>
		public ArrayList Команды
		{
			get { return new ArrayList(команды); }
		}

		/// <summary>
		/// The native commands of the macro (SMacrosCommand); setting them rebuilds the editor's
		/// commands.
		/// </summary>
		public ArrayList Commands
		{
			get
			{
				var result = new ArrayList();
				foreach (КомандаBase команда in команды)
					result.AddRange(команда.GetNativeCommands());
				return result;
			}
			set
			{
				команды.Clear();
				if (value != null)
					foreach (SMacrosCommand native in value)
						команды.Add(КомандаBase.создать(native, сервер));
				OnМакросИзменён(new ListChangedEventArgs(ListChangedType.Reset, -1));
			}
		}

		public void Add(КомандаBase команда)
		{
			команды.Add(команда);
			NeedSave = true;
			OnМакросИзменён(new ListChangedEventArgs(ListChangedType.ItemAdded, команды.Count - 1));
		}

		public void Remove(КомандаBase команда)
		{
			int index = команды.IndexOf(команда);
			if (index < 0)
				return;
			команды.RemoveAt(index);
			NeedSave = true;
			OnМакросИзменён(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
		}

		/// <summary>
		/// Moves the command at index откуда to index куда.
		/// </summary>
		public void Move(int откуда, int куда)
		{
			if (откуда == куда || откуда < 0 || откуда >= команды.Count || куда < 0 || куда >= команды.Count)
				return;
			КомандаBase команда = команды[откуда];
			команды.RemoveAt(откуда);
			команды.Insert(куда, команда);
			NeedSave = true;
			OnМакросИзменён(new ListChangedEventArgs(ListChangedType.ItemMoved, куда, откуда));
		}

		/// <summary>
		/// Sends the macro (name and native commands) to the server.
		/// </summary>
		public void Save()
		{
			var макрос = new TMacros { caption = имя, macros_id = id, CommandList = Commands };
			id = сервер.сохранитьМакрос(макрос);
			NeedSave = false;
			OnМакросИзменён(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		/// <summary>
		/// Removes the macro from the server; a macro never saved (id -1) is not there.
		/// </summary>
		public void Delete()
		{
			if (id != -1)
				сервер.соединение.удалитьМакрос(id);
			NeedSave = false;
		}

		private void OnМакросИзменён(ListChangedEventArgs e)
		{
			if (МакросИзменён != null)
				МакросИзменён(e);
		}

		public override string ToString()
		{
			return NeedSave ? имя + "*" : имя;
		}
	}
}
