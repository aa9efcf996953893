/*
 * Watches each server's reported time, keyed by INN, and asks the user when the time jumps
 * backwards by more than a day. The last accepted time per server is loaded from the project's
 * "ServerTimes" node by Create and written back on every project save. Check compares each
 * incoming time with that baseline and also keeps a short history used only in debug logging. The
 * tables are guarded by a named reader-writer lock, and at most one warning question is pending at
 * a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Domination.Net;
using commonUtils;
using CommonControls.Dialogs;
using vi;
using ВидеоКлиент.Imp;
using IMessageBoxManager = CommonControls.Dialogs.IMessageBoxManager;

namespace ВидеоКлиент.Логика
{
	public class ServerBiosTimeObserver
	{
		#region Constructor and Serialization
		/// <summary>
		/// 86400 seconds, matching the one-day comment; times are compared by plain subtraction.
		/// </summary>
		private const int MaxIntervalForChange = 86400; //Сутки
		private const string warningMessage = "Внутреннее время сервера «{0}» было изменено более чем на сутки. Такая ситуация заставляет сервер хранить записи сделанные ранее, не удаляя их. Для новых записей остаётся мало места и новые записи будет включать лишь последние несколько минут. Чаще всего такая ситуация возникает при истощении батареи питания BIOS на материнской плате. Установите корректное время сервера в BIOS, проверьте батарею, либо сообщите о проблеме системному администратору. Игнорировать скачок времени?";

		private readonly ILogSystem logSystem;
		private Dictionary<string, int> timesTable;
		private readonly Dictionary<string, Queue<int>> timesHistories;

		private NamedReaderWriterLock SyncRoot = new NamedReaderWriterLock("ServerBiosTimeObserver_SyncRoot");

		protected ServerBiosTimeObserver(Dictionary<string, int> timesTable, ILogSystem logSystem, IMessageBoxManager messageBoxManager, bool logDebugInfo)
		{
			this.timesTable = timesTable;
			this.logSystem = logSystem;
			this.messageBoxManager = messageBoxManager;
			this.logDebugInfo = logDebugInfo;
			timesHistories = new Dictionary<string, Queue<int>>();
		}

		public static ServerBiosTimeObserver Create(XMLProject project, ILogSystem logSystem, IMessageBoxManager messageBoxManager, bool logDebugInfo)
		{
			var timesTable = loadTimesTable(project, logSystem);

			var result = new ServerBiosTimeObserver(timesTable, logSystem, messageBoxManager, logDebugInfo);
			project.BeforeSave += _project => result.Save(_project);

			return result;
		}

		private static Dictionary<string, int> loadTimesTable(XMLProject project, ILogSystem logSystem)
		{
			var timesTable = new Dictionary<string, int>();

			var document = project.Document;
			var timesTableNode = project.GetNode("ServerTimes");
			var timesNodes = timesTableNode.ChildNodes;

			//не делаю deserialize т.к. нет ключей и значений
			foreach (XmlNode node in timesNodes)
			{
				var INN = XmlDeserializeHelper.deserializeValue(string.Empty, "INN", node);
				var time = XmlDeserializeHelper.deserializeValue(0, "time", node);

				// Entries without an INN are dropped with a warning. A zero time is warned about
				// but still stored.
				if (string.IsNullOrEmpty(INN))
				{
					const string msg = "Ошибка чтения данных о времени серверов из профиля. Чась данных отброшена.";
					logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.Предупреждение));
					continue;
				}

				if (time == 0)
				{
					const string msg = "Ошибка чтения данных о времени серверов из профиля. Чась данных отброшена.";
					logSystem.log_добавитьСобытие(new Событие(msg, ТипСобытияEnum.Предупреждение));
				}

				timesTable.Add(INN, time);
			}

			return timesTable;
		}

		public void Save(IXmlStorage project)
		{
			var document = project.Document;
			var timesTableNode = project.GetNode("ServerTimes");
			// The node is cleared before rewriting; an exception in the loop is swallowed and can
			// leave the node only partly filled.
			timesTableNode.RemoveAll();

			using (var readLock = ReadLock.Lock(SyncRoot))
				try
				{
					//не делаю serialize т.к. нет ключей и значений
					foreach (var item in timesTable)
					{
						var child = document.CreateElement("ServerTime");
						XmlSerializeHelper.serializeValue(item.Key, "INN", child, document);
						XmlSerializeHelper.serializeValue(item.Value, "time", child, document);
						timesTableNode.AppendChild(child);
					}
				}
				catch
				{
				}
		}
		#endregion

		#region Table workes
		private Action<DialogResult> questionAction;
		private IMessageBoxManager messageBoxManager;
		private bool logDebugInfo;

		public void Check(IСервер сервер, int time)
		{
			using (var readLock = UpgradeableReadLock.Lock(SyncRoot))
			{
				Queue<int> queue;

				// The first sighting of a server seeds its history queue with this time.
				if (!timesHistories.ContainsKey(сервер.INN))
				{
					queue = new Queue<int>();
					queue.Enqueue(time);

					using (var writeLock = readLock.UpgradeToWrite())
						timesHistories.Add(сервер.INN, queue);
				}

				// An unknown server only stores this time as its baseline; there is nothing to
				// compare against yet.
				if (!timesTable.ContainsKey(сервер.INN))
				{
					using (var writeLock = readLock.UpgradeToWrite())
						timesTable.Add(сервер.INN, time);

					return;
				}

				queue = timesHistories[сервер.INN];
				var prevTime = timesTable[сервер.INN];
				// Only backward jumps count: a previous time of 200000 and a new time of 100000
				// differ by 100000, which exceeds 86400 and raises the question. Forward jumps of
				// any size fall to the else branch and are accepted.
				if (prevTime - time > MaxIntervalForChange && questionAction == null)
				{
					if (logDebugInfo)
					{
						var debugInfo = new StringBuilder();
						debugInfo.Append(prevTime.ToString() + " - " + time + " = " + (prevTime - time) + "\t");
						debugInfo.Append("prev times: ");
						queue.Aggregate(debugInfo, (_debugInfo, item) => _debugInfo.Append(item.ToString() + "; "));
						debugInfo.Append("\ttimeOffset = " + сервер.timeOffset + ", Now = " + сервер.Now);
						logSystem.log_добавитьСобытие(new Событие(debugInfo.ToString(), ТипСобытияEnum.Информация, сервер.Маркер));
					}

					// вопрос в очереди один
					questionAction = result =>
												 {
													 questionAction = null;
													 if (result == DialogResult.Yes)
													 {
														 using (var writeLock = WriteLock.Lock(SyncRoot))
															 timesTable.Remove(сервер.INN);
													 }
												 };

					var textWarning = string.Format(warningMessage, сервер);
					messageBoxManager.QuestionAsync(textWarning, "Игнорировать скачок времени на сервере " + сервер, MessageBoxButtons.YesNo, questionAction);
				}
				else if (prevTime - time <= MaxIntervalForChange)
				{
					timesTable[сервер.INN] = time;
				}

				while (queue.Count > 20) queue.Dequeue();
				queue.Enqueue(time);
			}
		}
		#endregion
	}
}
