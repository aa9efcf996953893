/*
 * Sets a workplace security password through the settings-dialog logic, saves the profile and
 * reloads it, then shows that a wrong old password or two different new ones leave the password
 * unchanged. Сообщения records each message box text and answers every question Yes; Логика
 * replaces the password prompt with a queue of answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using vi;
using ВидеоКлиент.Security;
using Xunit;

namespace Tests
{
	/// <summary>The workplace's local security policy behind its password (Проект / Локальная политика безопасности).</summary>
	public class FormSecurityTests : IDisposable
	{
		class Сообщения : IMessageBoxManager
		{
			public readonly List<string> Показано = new List<string>();
			public void MessageBox(string message, string caption) => Показано.Add(message);
			public DialogResult Question(string message, string caption, MessageBoxButtons buttons) => DialogResult.Yes;
			public DialogResult Question(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => DialogResult.Yes;
		}

		/// <summary>The user types the given passwords, one per prompt.</summary>
		class Логика : ЛогикаВызоваДиалогаНастроек
		{
			public readonly Queue<string> Вводы = new Queue<string>();
			public Логика(XMLProject проект, IMessageBoxManager сообщения) : base(проект, сообщения) { }
			/// <summary>
			/// Each prompt takes the next queued answer, and gets null once the queue is empty. The
			/// counts the test queues show the order: two answers (new, repeat) while no password
			/// is set, one wrong old one, then three (old, new, repeat).
			/// </summary>
			protected override string ВводПароля(string заголовок) => Вводы.Count > 0 ? Вводы.Dequeue() : null;
		}

		readonly string файл = Path.Combine(Path.GetTempPath(), "form-security-" + Guid.NewGuid().ToString("N") + ".xml");

		public void Dispose()
		{
			File.Delete(файл);
		}

		[Fact]
		public void ПарольПолитикиХранитсяВПрофилеИНеверныйОтвергается()
		{
			var проект = new XMLProject(файл, new Version(1, 0));
			проект.Load("user");
			var сообщения = new Сообщения();
			var логика = new Логика(проект, сообщения);
			логика.Вводы.Enqueue("secret");
			логика.Вводы.Enqueue("secret");
			логика.изменитьПароль();
			проект.Save();
			// The password is stored in the profile, but not as the plain text "secret".
			Assert.False(File.ReadAllText(файл).Contains("secret"));

			var снова = new XMLProject(файл, new Version(1, 0));
			var логика2 = new Логика(снова, сообщения);
			снова.Load("user");
			Assert.True(логика2.Политика.ПарольВерен("secret"));

			// A wrong old password changes nothing.
			логика2.Вводы.Enqueue("wrong");
			логика2.изменитьПароль();
			// Сообщения keeps every message shown, so this check finds the refusal among all of
			// them.
			Assert.Contains("Неверный пароль.", сообщения.Показано);
			Assert.True(логика2.Политика.ПарольВерен("secret"));

			// Two different new passwords are refused as well.
			логика2.Вводы.Enqueue("secret");
			логика2.Вводы.Enqueue("one");
			логика2.Вводы.Enqueue("two");
			логика2.изменитьПароль();
			Assert.Contains("Пароли не совпадают.", сообщения.Показано);
			Assert.True(логика2.Политика.ПарольВерен("secret"));
		}
	}
}
