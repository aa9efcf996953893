/*
 * Collects text messages per recipient and mails each recipient's backlog as a single email
 * whenever a timer fires, with a separate static path for sending one message immediately.
 * BufferMessage files each message under every address in its recipient list. The timer handler
 * drains each non-empty queue into one timestamped body and hands it to send, which builds and
 * transmits the mail. A named reader-writer lock guards the set of recipients, and each queue is
 * also locked on itself, so messages can be queued while a backlog is being mailed. The timer
 * starts only when Settings is assigned, for example by DeserializeSettings, which also restores
 * the settings from the project XML with the password encrypted on save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.Net.Mail;
using System.Net;
using commonUtils;
using Utils;
using System.Security.Cryptography;
using vi;

namespace ВидеоКлиент.Логика
{
	public class EmailSystem : IEmailSystem
	{
		private ILogSystem logSystem;

		#region Buffer

		/// <summary>
		/// Guards only which recipients exist in the dictionary. The contents of each queue are
		/// protected by locking that queue, so one recipient can be drained while messages are
		/// appended to another.
		/// </summary>
		NamedReaderWriterLock accumulatorsSync = new NamedReaderWriterLock("EmailSystem_Sync", false);

		private const int accumulator_MaxCount = 1000;

		/// <summary>
		/// Maps one recipient address to its pending (time, text) entries, oldest first.
		/// </summary>
		Dictionary<string, Queue<Tuple<DateTime, String>>> accumulators = new Dictionary<string, Queue<Tuple<DateTime, string>>>();

		#endregion

		#region Send

		private Timer timer;

		DateTime prevMailTime = DateTime.Now;

		/// <summary>
		/// Also acts as a floor: intiTimer raises any shorter configured interval to this value.
		/// </summary>
		public static readonly TimeSpan MailingIntervalDefault = TimeSpan.FromMinutes(5); 

		#endregion	

		#region Settings

		private EmailSettings settings;

		public EmailSettings Settings
		{
			get
			{
				return settings;
			}
			set
			{
				// The field must be assigned before the check, because checkMailAddress reads
				// Settings.From rather than its argument. Every assignment also re-arms the timer.
				settings = value;

				checkMailAddress(settings.From);

				intiTimer(settings.MailingInterval);
			}
		} 
 
		#endregion
		

		public EmailSystem(ILogSystem logSystem)
		{
			// Assigns the field directly and bypasses the setter, so no timer runs until Settings
			// is assigned.
			this.settings = new EmailSettings();
			this.logSystem = logSystem;
		}

		/// <summary>
		/// An invalid sender is only logged and still stored, so send rejects it later for each
		/// message. An empty or blank sender is not logged here.
		/// </summary>
		void checkMailAddress(string from)
		{
			if (String.IsNullOrWhiteSpace(from))
			{ return; }

			try
			{
				new MailAddress(Settings.From);
			}
			catch (Exception ex)
			{
				logSystem.log_добавитьСобытие(new Событие("Неверно задан адрес отправителя: " + ex.Message, ТипСобытияEnum.Error));
			}
		}

		void intiTimer(TimeSpan interval)
		{
			// For example, a configured interval of 1 minute becomes 5 minutes.
			if (interval < MailingIntervalDefault)
			{ interval = MailingIntervalDefault; }
			
			// The timer is created once, so Elapsed gets a single handler. Later calls only change
			// the interval and restart it.
			if (timer == null)
			{
				timer = new Timer(interval.TotalMilliseconds);
				timer.AutoReset = true;				
				timer.Elapsed += timer_Elapsed;
			}

			timer.Interval = interval.TotalMilliseconds;
			timer.Start();
		}

		/// <summary>
		/// Runs on each timer tick. One SmtpClient, configured from the current settings, is shared
		/// by all recipients mailed during this pass.
		/// </summary>
		void timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			using (SmtpClient smtpServer = new SmtpClient(settings.Host))
			{
				if (settings.Port.HasValue)
				{ smtpServer.Port = settings.Port.Value; }

				if (!String.IsNullOrWhiteSpace(settings.Login))
				{
					smtpServer.Credentials = new NetworkCredential(settings.Login, settings.Password);
				}

				if (settings.EnableSSL.HasValue)
				{
					smtpServer.EnableSsl = settings.EnableSSL.Value;
				}

				// The read lock is held for the whole pass. BufferMessage therefore cannot add a
				// new recipient until the pass ends, but it can still append to existing queues
				// under their own locks.
				using (ReadLock readAccumulatorsSync = ReadLock.Lock(accumulatorsSync))
				{
					foreach (KeyValuePair<string, Queue<Tuple<DateTime, string>>> accum in accumulators)
					{
						String to = accum.Key;

						Queue<Tuple<DateTime, string>> queue = accum.Value;

						if (queue.Count == 0)
						{ continue; }

						// Checked only once there is something to send. Returning here leaves this
						// queue and all later ones uncleared, so their entries wait for the next
						// tick.
						if (String.IsNullOrWhiteSpace(Settings.Host))
						{
							logSystem.log_добавитьСобытие(new Событие("Невозможно отослать e-mail: не заданы настройки SMTP-сервера.", ТипСобытияEnum.Error));
							return;
						}

						StringBuilder sb;
						// Each line holds the entry's long time string, a tab and the text.
						// Entries queued after Clear go into the next tick's mail.
						lock (queue)
						{
							sb = queue.Aggregate(new StringBuilder(),
								(StringBuilder a, Tuple<DateTime, string> next) =>
								a.Append(next.Item1.ToLongTimeString()).Append('\t').Append(next.Item2).Append(Environment.NewLine));
							queue.Clear();
						}

						// Sending happens outside the queue lock, so slow SMTP traffic does not
						// block buffering for this recipient.
						send(smtpServer, settings, to, sb.ToString(), logSystem);
					}
				}
			}
		}

		/// <summary>
		/// Shared by the timer path and SendMessage. Each failure is logged and stops only this
		/// message: a bad sender, recipient or code page is logged as Error, and a transport
		/// failure as Critical.
		/// </summary>
		static void send(SmtpClient smtpServer, EmailSettings settings, String to, string message, ILogSystem logSystem)
		{
			using (MailMessage emailMessage = new MailMessage())
			{
				try
				{
					emailMessage.From = new MailAddress(settings.From);
				}
				catch
				{
					logSystem.log_добавитьСобытие(new Событие("Ошибка при отправке сообщения: не задан или неверно задан адрес отправителя ", ТипСобытияEnum.Error));
					return;
				}

				try
				{
					emailMessage.To.Add(to);
				}
				catch
				{
					logSystem.log_добавитьСобытие(new Событие("Ошибка при отправке сообщения: адресат (" + to + ") задан неверно", ТипСобытияEnum.Error));
					return;
				}

				emailMessage.Subject = settings.Subject;
				emailMessage.Body = message;
				emailMessage.SubjectEncoding = Encoding.UTF8;
				// The code page comes from settings, and 65001 is the default in serialization; an
				// unknown code page is logged and the message is not sent.
				try
				{
					emailMessage.BodyEncoding = Encoding.GetEncoding(settings.BodyCodePage);
				}
				catch (Exception ex)
				{
					logSystem.log_добавитьСобытие(new Событие("Ошибка при отправке сообщения: " + ex.Message, ТипСобытияEnum.Error));
					return;
				}

				try
				{
					smtpServer.Send(emailMessage);
				}
				catch (Exception ex)
				{
					logSystem.log_добавитьСобытие(new Событие("Ошибка при отправке сообщения: " + ex.Message, ТипСобытияEnum.Critical));
				}
			}
		}

		/// <summary>
		/// Splits the recipient list on commas, semicolons and spaces and queues the same message
		/// under each non-empty address. Every copy gets one shared timestamp.
		/// </summary>
		public void BufferMessage(string to, string message)
		{
			DateTime now = DateTime.Now;

			// The upgradeable lock can run alongside the timer's read lock. It is upgraded to a
			// write lock only to insert a recipient not yet in the dictionary.
			using (UpgradeableReadLock upgradeableReadAccumulatorsSync = UpgradeableReadLock.Lock(accumulatorsSync))
			{
				foreach (string _to in to.Split(new char[] { ',', ';', ' ' }))
				{
					if (String.IsNullOrWhiteSpace(_to))
					{ continue; }

					Queue<Tuple<DateTime, string>> queue;
					if (!accumulators.TryGetValue(_to, out queue))
					{
						queue = new Queue<Tuple<DateTime, string>>();
						using (WriteLock writeAccumulatorsSync = upgradeableReadAccumulatorsSync.UpgradeToWrite())
						{
							accumulators.Add(_to, queue); 
						}
					}

					lock (queue)
					{
						// The oldest entries are dropped until at most 1000 remain, and then one
						// is added, so a queue holds up to 1001 entries. For example, a queue of
						// 1001 loses one entry before the new one is added.
						while (queue.Count > accumulator_MaxCount)
						{
							queue.Dequeue();
						}

						queue.Enqueue(new Tuple<DateTime, string>(now, message));
					}
				}
			}
		}

		/// <summary>
		/// Sends immediately, bypassing the buffer and the timer, with the same client setup as the
		/// timer path.
		/// </summary>
		public static void SendMessage(EmailSettings settings, string to, string message, ILogSystem logSystem)
		{
			using (SmtpClient smtpServer = new SmtpClient(settings.Host))
			{
				if (settings.Port.HasValue)
				{ smtpServer.Port = settings.Port.Value; }

				if (!String.IsNullOrWhiteSpace(settings.Login))
				{
					smtpServer.Credentials = new NetworkCredential(settings.Login, settings.Password);
				}

				if (settings.EnableSSL.HasValue)
				{
					smtpServer.EnableSsl = settings.EnableSSL.Value;
				}

				send(smtpServer, settings, to, message, logSystem);
			}
		}


		/// <summary>
		/// Any exception is logged as Critical. The password is stored encrypted through
		/// CryptHelper, and the last three fields are written together with their default values.
		/// </summary>
		public void SerializeSettings(XMLProject Project)
		{
			try
			{
				XmlSerializeHelper serializeHelper = new XmlSerializeHelper(Project.GetNode("EmailSettings"), Project.Document);
				serializeHelper.serialize("Host", settings.Host);
				serializeHelper.serialize("Port", settings.Port);
				serializeHelper.serialize("From", settings.From);
				serializeHelper.serialize("Login", settings.Login);
				serializeHelper.serialize("Password", Utils.CryptHelper.encrypt(settings.Password, new RijndaelManaged()));
				serializeHelper.serialize("SSL", settings.EnableSSL);
				serializeHelper.serialize("TimeInterval", settings.MailingInterval, MailingIntervalDefault);
				serializeHelper.serialize("BodyCodePage", settings.BodyCodePage, 65001);
				serializeHelper.serialize("Subject", settings.Subject, StringConsts.DominationTitle + ". Тестовое сообщение");
			}
			catch (Exception ex)
			{
				logSystem.log_добавитьСобытие(new Событие("Ошибка сохранения настроек e-mail: " + ex.Message, ТипСобытияEnum.Critical));
			}
		}

		public void DeserializeSettings(XMLProject Project)
		{
			try
			{
				XmlDeserializeHelper deserializeHelper = new XmlDeserializeHelper(Project.GetNode("EmailSettings"));
				// A fresh object is filled and assigned through Settings only after every field
				// has been read. A failure partway therefore keeps the current settings and timer,
				// and a successful assignment validates the sender and re-arms the timer.
				EmailSettings settings = new EmailSettings();
				settings.Host = deserializeHelper.deserialize<String>("Host");
				settings.Port = deserializeHelper.deserialize<int?>("Port");
				settings.From = deserializeHelper.deserialize<String>("From");
				settings.Login = deserializeHelper.deserialize<String>("Login");
				settings.Password = Utils.CryptHelper.decrypt(deserializeHelper.deserialize<String>("Password"), new RijndaelManaged());
				settings.EnableSSL = deserializeHelper.deserialize<bool?>("SSL");
				settings.MailingInterval = deserializeHelper.deserialize<TimeSpan>("TimeInterval", MailingIntervalDefault);
				settings.BodyCodePage = deserializeHelper.deserialize<int>("BodyCodePage", 65001);
				settings.Subject = deserializeHelper.deserialize<String>("Subject", StringConsts.DominationTitle + ". Тестовое сообщение");


				this.Settings = settings; 
			}
			catch (Exception ex)
			{
				logSystem.log_добавитьСобытие(new Событие("Ошибка чтения настроек e-mail: " + ex.Message, ТипСобытияEnum.Critical));
			}
		}		
	}
}
