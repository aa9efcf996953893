/*
 * Handles commands typed into a command-line box. The first space-separated token selects "log" or
 * "camnote", ignoring case. The result is the echoed command, a tab, then the handler's message;
 * an unknown command replaces the whole result with an error. AddLogger registers named loggers
 * whose delegates reach the shared debug output only while enabled, and "log" toggles them.
 * "camnote" sends a note to a connected server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ВидеоКлиент.utils;
using Domination.Utils;
using Domination.Net;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.Логика
{
	public class CLIDispatcher
	{
		public CLIDispatcher(Action<string> debugMessage
				, Func<СистемныеОбъекты> enviroment)
		{
			this.debugMessage = debugMessage;
			this.enviroment = enviroment;
		}

		Action<string> debugMessage;
		Func<СистемныеОбъекты> enviroment;

		class LoggerContext
		{
			Action<string> debugMessage;

			public String Name { get; private set; }
			public bool Enabled { get; set; }

			public LoggerContext(String name, Action<String> debugMessage)
			{
				Name = name;
				this.debugMessage = debugMessage;
			}
			public void DebugMessage(String message)
			{
				if (Enabled)
					debugMessage(message);
			}
		}
		List<LoggerContext> loggers = new List<LoggerContext>();

		#region public
		public Action<string> AddLogger(string name)
		{
			// An existing name returns the existing logger's delegate, so every caller using that
			// name shares one Enabled switch. New loggers start disabled.
			LoggerContext logger = loggers.FirstOrDefault(_cotext => _cotext.Name == name);
			if (logger == null)
			{
				logger = new LoggerContext(name, debugMessage);
				loggers.Add(logger);
			}

			return logger.DebugMessage;
		}

		public void OnCommand(CommandLineTextBox.CommandContext context)
		{
			StringTokenizer tokenizer = new StringTokenizer(context.Command);
			string token = tokenizer.GetToken(' ');
			// An empty command leaves context.Result untouched.
			if (String.IsNullOrEmpty(token))
				return;


			context.Result = context.Command + "\t";
			switch (token.ToLower())
			{
				case "log":
					context.Result += ProcessLogCommand(tokenizer);
					break;
				case "camnote":
					context.Result += ProcessCamNoteCommand(tokenizer);
					break;
				default:
					context.Result = "Неизвестная команда";
					break;
			}
		}

		private string ProcessCamNoteCommand(StringTokenizer tokenizer)
		{
			string serverName = tokenizer.GetToken(' ');
			string strCamNumber = tokenizer.GetToken(' ');
			string message = tokenizer.GetToken();

			if (String.IsNullOrEmpty(serverName))
				return "Неправильное имя сервера";
			byte camNumber;
			// The camera number must parse as a byte, 0 to 255. For example, "300" or "a" is
			// rejected.
			if (!byte.TryParse(strCamNumber, out camNumber))
				return "Неправильный номер камеры";
			if (String.IsNullOrEmpty(message))
				return "Сообщение не может быть пустым";

			ДиспетчерСерверов server = enviroment().ServersManager;
			// Matching is first by a connected server's ToString, then by parsing the name as an
			// address among connected servers. A match that isn't a Сервер counts as not found.
			Сервер s = server.Подключённые.OfType<Сервер>().FirstOrDefault(_s => _s.ToString() == serverName);
			if (s == null)
			{
				NetAddress адрес = NetAddress.TryParse(serverName);
				if (адрес != null)
					s = server.найти(адрес, СостоянияСерверов.Подключённый) as Сервер;
			}
			if (s == null)
				return "Сервер не найден.";

			s.SendUserMessage((byte)MessageID.ToClientNote, camNumber, message);

			return "Выполнено";
		}

		string ProcessLogCommand(StringTokenizer tokenizer)
		{
			string loggerName = tokenizer.GetToken(' ');
			string action = tokenizer.GetToken(' ');

			if (String.IsNullOrEmpty(loggerName))
				return "Подсистема не задана";
			LoggerContext logger = loggers.FirstOrDefault(_logger => _logger.Name == loggerName);
			if (logger == null)
				return "Подсистема не найдена";

			// A bare "log name" enables the logger. Actions match by prefix, so "en", "enable" and
			// "Disable" all work after lowering case.
			if (String.IsNullOrEmpty(action))
			{
				logger.Enabled = true;
				return "Выполнено";
			}

			action = action.ToLower();
			if (action.StartsWith("en"))
				logger.Enabled = true;
			else if (action.StartsWith("dis"))
				logger.Enabled = false;
			else
				return "Неизвестное действие";

			return "Выполнено";
		}
		#endregion
	}
}
