using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using vi;

namespace ВидеоКлиент.Security
{
	/// <summary>
	/// The local security policy of this workplace: what its user may do (snapshots, recording and
	/// export; change the profile; log in under another name). It is kept in the profile under a
	/// password (only the password's hash is kept); changing it asks the password first.
	/// </summary>
	public class ПолитикаБезопасностиНастраиваемая
	{
		public static ПолитикаБезопасностиНастраиваемая создать(string пароль)
		{
			var политика = new ПолитикаБезопасностиНастраиваемая();
			политика.установитьПароль(пароль);
			return политика;
		}

		public bool СнимкиЗаписьЭкспорт { get; set; } = true;
		public bool Профиль { get; set; } = true;
		public bool ВходВСистему { get; set; } = true;

		/// <summary>The hash of the password; empty when the policy has no password.</summary>
		public string ХэшПароля { get; private set; } = string.Empty;

		public bool ПарольВерен(string пароль)
		{
			return ХэшПароля == хэш(пароль);
		}

		public void установитьПароль(string пароль)
		{
			ХэшПароля = хэш(пароль);
		}

		private static string хэш(string пароль)
		{
			if (string.IsNullOrEmpty(пароль))
				return string.Empty;
			using (var sha = SHA256.Create())
				return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(пароль))).Replace("-", string.Empty);
		}

		internal void Записать(XmlElement узел)
		{
			узел.SetAttribute("records", СнимкиЗаписьЭкспорт.ToString());
			узел.SetAttribute("profile", Профиль.ToString());
			узел.SetAttribute("login", ВходВСистему.ToString());
			узел.SetAttribute("password", ХэшПароля);
		}

		internal static ПолитикаБезопасностиНастраиваемая Прочитать(XmlElement узел)
		{
			var политика = new ПолитикаБезопасностиНастраиваемая();
			bool значение;
			if (bool.TryParse(узел.GetAttribute("records"), out значение))
				политика.СнимкиЗаписьЭкспорт = значение;
			if (bool.TryParse(узел.GetAttribute("profile"), out значение))
				политика.Профиль = значение;
			if (bool.TryParse(узел.GetAttribute("login"), out значение))
				политика.ВходВСистему = значение;
			политика.ХэшПароля = узел.GetAttribute("password");
			return политика;
		}
	}

	/// <summary>
	/// The commands of the local security policy menu: its settings and its password, each behind
	/// the policy's password. The policy is read with the profile and written into it.
	/// </summary>
	public class ЛогикаВызоваДиалогаНастроек
	{
		private const string Раздел = "LocalSecurityPolicy";

		private readonly XMLProject проект;
		private readonly IMessageBoxManager messageBoxManager;

		public event СменаПолитикиБезопасностиHandler СменаПолитикиБезопасности;

		public ЛогикаВызоваДиалогаНастроек(XMLProject проект, IMessageBoxManager messageBoxManager)
		{
			this.проект = проект;
			this.messageBoxManager = messageBoxManager;
			проект.AfterLoad += storage => Прочитать();
		}

		public ПолитикаБезопасностиНастраиваемая Политика { get; private set; } = new ПолитикаБезопасностиНастраиваемая();

		/// <summary>Reads the policy of the loaded profile and applies it.</summary>
		public void Прочитать()
		{
			var узел = проект.GetNode(Раздел) as XmlElement;
			Политика = узел != null && узел.HasAttributes ? ПолитикаБезопасностиНастраиваемая.Прочитать(узел) : new ПолитикаБезопасностиНастраиваемая();
			СменаПолитикиБезопасности?.Invoke(this);
		}

		private void Записать()
		{
			var узел = (XmlElement)проект.GetNode(Раздел);
			Политика.Записать(узел);
			СменаПолитикиБезопасности?.Invoke(this);
		}

		/// <summary>The settings of the policy, after its password.</summary>
		public void настроить()
		{
			if (!спроситьПароль())
				return;
			using (var диалог = new Form { Text = "Локальная политика безопасности", FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ClientSize = new Size(300, 130) })
			{
				var записи = new CheckBox { Text = "Снимки, запись и экспорт", Location = new Point(12, 10), Size = new Size(276, 22), Checked = Политика.СнимкиЗаписьЭкспорт };
				var профиль = new CheckBox { Text = "Изменение профиля", Location = new Point(12, 34), Size = new Size(276, 22), Checked = Политика.Профиль };
				var вход = new CheckBox { Text = "Вход под другим именем", Location = new Point(12, 58), Size = new Size(276, 22), Checked = Политика.ВходВСистему };
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 96), Size = new Size(75, 25) };
				var отмена = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(213, 96), Size = new Size(75, 25) };
				диалог.Controls.AddRange(new Control[] { записи, профиль, вход, ok, отмена });
				диалог.AcceptButton = ok;
				диалог.CancelButton = отмена;
				if (диалог.ShowDialog() != DialogResult.OK)
					return;
				Политика.СнимкиЗаписьЭкспорт = записи.Checked;
				Политика.Профиль = профиль.Checked;
				Политика.ВходВСистему = вход.Checked;
			}
			Записать();
		}

		/// <summary>A new password of the policy (twice), after the old one.</summary>
		public void изменитьПароль()
		{
			if (!спроситьПароль())
				return;
			var новый = ВводПароля("Новый пароль");
			if (новый == null)
				return;
			if (ВводПароля("Повторите новый пароль") != новый)
			{
				messageBoxManager.MessageBox("Пароли не совпадают.", "Локальная политика безопасности");
				return;
			}
			Политика.установитьПароль(новый);
			Записать();
		}

		/// <summary>True when the policy has no password or the right one was given.</summary>
		private bool спроситьПароль()
		{
			if (string.IsNullOrEmpty(Политика.ХэшПароля))
				return true;
			var пароль = ВводПароля("Пароль локальной политики безопасности");
			if (пароль == null)
				return false;
			if (Политика.ПарольВерен(пароль))
				return true;
			messageBoxManager.MessageBox("Неверный пароль.", "Локальная политика безопасности");
			return false;
		}

		/// <summary>Asks a password; null when cancelled.</summary>
		protected virtual string ВводПароля(string заголовок)
		{
			using (var диалог = new Form { Text = заголовок, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ClientSize = new Size(300, 70) })
			{
				var пароль = new TextBox { PasswordChar = '*', Location = new Point(12, 10), Size = new Size(276, 20) };
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 38), Size = new Size(75, 25) };
				var отмена = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(213, 38), Size = new Size(75, 25) };
				диалог.Controls.AddRange(new Control[] { пароль, ok, отмена });
				диалог.AcceptButton = ok;
				диалог.CancelButton = отмена;
				return диалог.ShowDialog() == DialogResult.OK ? пароль.Text : null;
			}
		}
	}
}
