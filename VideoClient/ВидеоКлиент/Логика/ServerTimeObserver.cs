/*
 * Asks the user to confirm a server date change when the date differs from this computer's current
 * date, and logs each confirmed change; Create is the public way to build one, and Check's result
 * tells the caller whether to go on.
 */
using System;
using System.ServiceModel;
using System.Windows.Forms;
using Domination.Net;
using commonUtils;
using CommonControls.Dialogs;
using vi;
using ВидеоКлиент.Imp;
using IMessageBoxManager = CommonControls.Dialogs.IMessageBoxManager;

namespace ВидеоКлиент.Логика
{
	public class ServerTimeObserver
	{
		#region Constructor and Serialization
		private const string WarningMessage = "Устанавливаемая дата не соответствует текущей на этом компьютере. Это может нарушить порядок записи архива на сервере. Продолжить?";

		private readonly ILogSystem logSystem;
		private readonly Func<string> currentUserName;
		private readonly IMessageBoxManager messageBoxManager;

		protected ServerTimeObserver(ILogSystem logSystem, IMessageBoxManager messageBoxManager, Func<string> userName)
		{
			// The name is kept as a delegate and called only when logging, so it gives the user at
			// confirmation time.
			currentUserName = userName;

			this.logSystem = logSystem;
			this.messageBoxManager = messageBoxManager;
		}

		public static ServerTimeObserver Create(ILogSystem logSystem, IMessageBoxManager messageBoxManager, Func<string> currentUserName)
		{
			var result = new ServerTimeObserver(logSystem, messageBoxManager, currentUserName);

			return result;
		}
		#endregion

		/// <summary>
		/// Only the date part is compared, so time-of-day changes pass without a question. A
		/// confirmed change is logged together with the current user's name.
		/// </summary>
		public bool Check(IСервер сервер, DateTime setDate)
		{
			// For example, a new time later today passes at once, but 00:30 tomorrow asks first.
			if (DateTime.Now.Date == setDate.Date)
				return true;

			// The question is modal, so Check waits for the answer; any answer other than Yes
			// cancels.
			var question = messageBoxManager.Question(WarningMessage, "Внимание!", MessageBoxButtons.YesNo);
			if (question != DialogResult.Yes)
				return false;

			// The old date comes from the server's Now.
			var message = string.Format("Изменена дата сервера {0} с {1} на {2} пользователем {3}", сервер, сервер.Now.ToShortDateString(), setDate.ToShortDateString(), currentUserName());
			logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.Конфигурация, сервер.Маркер));

			return true;
		}
	}
}
