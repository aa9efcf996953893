/*
 * Shows the users of one IОбъектСПользователями and copies the selected user into the edit fields.
 * Adding and removing are passed to the object, while a change sets the password and level on the
 * selected user itself. The list is rebuilt from объект.Пользователи in the constructor, after a
 * change, and on each ИзменениеПользователей, which is marshalled to the UI thread. Both object
 * events are subscribed in the constructor and dropped in Закрыть. Закрыть also runs when the
 * server disconnects and calls CheckForRebootToAvoidRemovedUserBug before the base close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.Dialogs;
using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// The users of a server (or of several at once): the list with each user's access level; a
	/// user is added with a name, a password and a level, the selected one gets a new password or
	/// level, or is removed. On closing, a server that lost a user is restarted when it needs it.
	/// </summary>
	public class ПользователиDialog : ДиалогBase
	{
		private readonly IОбъектСПользователями объект;
		private readonly ILogSystem logSystem;
		private readonly ListView список;
		private readonly TextBox имя;
		private readonly TextBox пароль;
		private readonly NumericUpDown уровень;

		public ПользователиDialog(IОбъектСПользователями объект, ILogSystem logSystem)
		{
			this.объект = объект;
			this.logSystem = logSystem;
			Size = new Size(260, 340);
			var заголовок = new Label { Location = new Point(4, 2), Size = new Size(230, 28), Text = "Пользователи: " + объект.ToLongNameString(), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			var закрыть = new Button { Location = new Point(238, 1), Size = new Size(18, 18), Text = "X", Anchor = AnchorStyles.Top | AnchorStyles.Right };
			список = new SafeListView
			{
				Location = new Point(4, 32),
				Size = new Size(252, 180),
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
				View = View.Details,
				FullRowSelect = true,
				MultiSelect = false,
				HideSelection = false,
			};
			список.Columns.Add("Имя", 150);
			список.Columns.Add("Уровень доступа", 90);
			var низ = AnchorStyles.Bottom | AnchorStyles.Left;
			Controls.Add(new Label { Text = "Имя", Location = new Point(4, 222), Size = new Size(70, 20), Anchor = низ });
			имя = new TextBox { Location = new Point(76, 220), Size = new Size(180, 20), Anchor = низ | AnchorStyles.Right };
			Controls.Add(new Label { Text = "Пароль", Location = new Point(4, 246), Size = new Size(70, 20), Anchor = низ });
			пароль = new TextBox { Location = new Point(76, 244), Size = new Size(180, 20), UseSystemPasswordChar = true, Anchor = низ | AnchorStyles.Right };
			Controls.Add(new Label { Text = "Уровень", Location = new Point(4, 270), Size = new Size(70, 20), Anchor = низ });
			// Levels run from 0 up to the administrator level.
			уровень = new NumericUpDown { Location = new Point(76, 268), Size = new Size(60, 20), Minimum = 0, Maximum = Пользователь.УровеньАдминистратора, Anchor = низ };
			var добавить = new Button { Text = "Добавить", Location = new Point(4, 300), Size = new Size(80, 25), Anchor = низ };
			var изменить = new Button { Text = "Изменить", Location = new Point(90, 300), Size = new Size(80, 25), Anchor = низ };
			var удалить = new Button { Text = "Удалить", Location = new Point(176, 300), Size = new Size(80, 25), Anchor = низ };
			закрыть.Click += (s, e) => Закрыть();
			добавить.Click += (s, e) => добавитьПользователя();
			изменить.Click += (s, e) => изменитьПользователя();
			удалить.Click += (s, e) => удалитьПользователя();
			список.SelectedIndexChanged += (s, e) =>
			{
				var user = выбранный;
				if (user == null)
					return;
				имя.Text = user.Имя;
				// The password box is emptied so that a change keeps the old password unless a new
				// one is typed.
				пароль.Text = string.Empty;
				// The level is clamped because NumericUpDown throws when Value is outside
				// Minimum..Maximum.
				уровень.Value = Math.Max(уровень.Minimum, Math.Min(уровень.Maximum, user.Уровень_доступа));
			};
			Controls.AddRange(new Control[] { заголовок, закрыть, список, имя, пароль, уровень, добавить, изменить, удалить });
			объект.ИзменениеПользователей += объект_ИзменениеПользователей;
			объект.СерверОтключён += объект_СерверОтключён;
			заполнить();
		}

		private IПользователь выбранный
		{
			// Each Tag holds the IПользователь set by заполнить, and MultiSelect is off, so at
			// most one item is selected.
			get { return список.SelectedItems.Count == 0 ? null : (IПользователь)список.SelectedItems[0].Tag; }
		}

		private void заполнить()
		{
			список.BeginUpdate();
			// The refill drops the current selection, so the edit fields keep their last values.
			список.Items.Clear();
			foreach (var user in объект.Пользователи)
				список.Items.Add(new ListViewItem(new[] { user.Имя, user.Уровень_доступа.ToString() }) { Tag = user });
			список.EndUpdate();
		}

		private void ошибка(string текст)
		{
			logSystem.log_добавитьСобытие(new Событие(текст, ТипСобытияEnum.ОшибкаПользователя));
		}

		private void добавитьПользователя()
		{
			// Only a null or empty name is rejected; a name of spaces passes.
			if (string.IsNullOrEmpty(имя.Text))
			{
				ошибка("Не задано имя пользователя.");
				return;
			}
			// The duplicate check is an exact, case-sensitive match, and an empty password is
			// accepted.
			foreach (var user in объект.Пользователи)
				if (user.Имя == имя.Text)
				{
					ошибка("Пользователь " + имя.Text + " уже есть.");
					return;
				}
			// This method does not refill the list; заполнить runs again when the object raises
			// ИзменениеПользователей.
			объект.добавитьПользователя(имя.Text, пароль.Text, (int)уровень.Value);
		}

		private void изменитьПользователя()
		{
			var user = выбранный;
			if (user == null)
				return;
			// An empty password box leaves the user's password unchanged.
			if (пароль.Text.Length > 0)
				user.Пароль = пароль.Text;
			user.Уровень_доступа = (int)уровень.Value;
			// The user was changed directly, so the list is refilled here to show the new level.
			заполнить();
		}

		private void удалитьПользователя()
		{
			var user = выбранный;
			if (user == null)
				return;
			// The user is removed by name, and the list then follows the object's change event.
			объект.удалитьПользователя(user.Имя);
		}

		private void объект_ИзменениеПользователей(IОбъектСПользователями sender)
		{
			// The event can arrive after the form is disposed, and calling BeginInvoke then would
			// fail.
			if (IsDisposed)
				return;
			if (InvokeRequired)
				BeginInvoke(new Action(заполнить));
			else
				заполнить();
		}

		private void объект_СерверОтключён(IСерверПлеера сервер)
		{
			if (IsDisposed)
				return;
			// Func<bool> is used because Закрыть returns bool.
			if (InvokeRequired)
				BeginInvoke(new Func<bool>(Закрыть));
			else
				Закрыть();
		}

		public override bool Закрыть()
		{
			// Unsubscribing first stops later events from reaching a closed form, and the reboot
			// check runs on every close.
			объект.ИзменениеПользователей -= объект_ИзменениеПользователей;
			объект.СерверОтключён -= объект_СерверОтключён;
			объект.CheckForRebootToAvoidRemovedUserBug();
			return base.Закрыть();
		}
	}
}
