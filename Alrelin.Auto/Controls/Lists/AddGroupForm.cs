using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Alrelin.Auto.Controls.Lists
{
	public class AddGroupForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.TextBox textBoxGroupName;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// Содержит название группы.
		private string _groupName;
		// Результат работы диалога.
		private DialogResult _result;
		// Меняет результат вызова диалогового окна.
		private bool _ok;

		/// <summary>
		/// Возвращает название новой группы.
		/// </summary>
		public string GroupName
		{
			get
			{
				return _groupName;
			}
		}

		/// <summary>
		/// Возвращает результат работы диалога.
		/// Если Result = DialogResult.OK, то
		/// свойство GroupName содержит название
		/// добавляемой группы.
		/// </summary>
		public DialogResult Result
		{
			get
			{
				return _result;
			}
		}


		/// <summary>
		/// Делегать для проверки существования группы.
		/// </summary>
		public delegate bool CheckGroupNameCallback(string groupName);

		// Метод, проверяющий существование группы.
		private CheckGroupNameCallback CheckGroupName;

		/// <summary>
		/// Конструктор. Создает диалог с именем по умолчанию initialGroupName.
		/// </summary>
		/// <param name="callback">Метод, проверяющий существование группы.</param>
		/// <param name="initialGroupName">Название группы по умолчанию.</param>
		public AddGroupForm(CheckGroupNameCallback callback, string initialGroupName)
		{
			InitializeComponent();

			// Запоминаем метод.
			CheckGroupName = callback;
			// Выставляем текст по умолчанию.
			textBoxGroupName.Text = initialGroupName;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxGroupName = new System.Windows.Forms.TextBox();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(176, 40);
			this.label1.TabIndex = 0;
			this.label1.Text = "Введите название группы";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// textBoxGroupName
			// 
			this.textBoxGroupName.Location = new System.Drawing.Point(32, 48);
			this.textBoxGroupName.MaxLength = 40;
			this.textBoxGroupName.Name = "textBoxGroupName";
			this.textBoxGroupName.Size = new System.Drawing.Size(144, 20);
			this.textBoxGroupName.TabIndex = 1;
			this.textBoxGroupName.Text = "новая группа 1";
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(24, 80);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.TabIndex = 2;
			this.buttonAdd.Text = "OK";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(104, 80);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Отмена";
			// 
			// AddGroupForm
			// 
			this.AcceptButton = this.buttonAdd;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(202, 111);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.textBoxGroupName);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddGroupForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Новая группа";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Проверяет корректность введенного имени и закрывает диалоговое окно.
		/// </summary>
		/// <param name="e">Параметры события.</param>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Another handler has already cancelled closing, so the name is not checked.
			if(e.Cancel)
				return;

			// Only the OK button sets _ok. Closing by Cancel, Escape or the window box skips the
			// checks, and Result keeps its default value, DialogResult.None.
			if(_ok)
			{
				// Запоминаем название группы.
				string groupName = textBoxGroupName.Text;
				// Проверяем название группы.
				if(groupName.Replace(" ", "").Length == 0)
				{
					// Only spaces are stripped, so a name made of spaces alone counts as empty.
					label1.Text = "Название группы не может быть пустым";
					// _ok is cleared so that a later Cancel closes without the checks. The dialog
					// stays open with the reason shown in label1.
					_ok = false;
					e.Cancel = true;
					return;

				}
				// The callback returns true when the name is free; false means the group already
				// exists.
				if(! CheckGroupName(groupName))
				{
					label1.Text = "Группа " + groupName + " уже существует";
					_ok = false;
					e.Cancel = true;
					return;
				}

				// Формируем результат.
				_result = DialogResult.OK;
				// GroupName is set only after both checks pass; until then it stays null.
				_groupName = groupName;

			}

			base.OnClosing(e);

		}

		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			_ok = true;
			// Close raises OnClosing, where the name is checked and closing may be cancelled.
			this.Close();
		}

        public void SetCaption(string caption)
        {
            Text = caption;
        }
	}
}
