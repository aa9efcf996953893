using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs
{
	/// <summary>
	/// Base of the disk-list viewers of a server (plain, extended, MDR): a panel with the server's
	/// name on top and an OK button below; the viewer fills the space between with its list. It
	/// binds to one server at a time (the quality-check dialog rebinds it when the server changes).
	/// </summary>
	public abstract class ВинтыViewerBase : CommonControls.Dialogs.ДиалогBase
	{
		/// <summary>
		/// The value the viewer was opened with (an editor's old value); the list marks it.
		/// </summary>
		public class АнализаторСтарогоЗначенияBase
		{
			public АнализаторСтарогоЗначенияBase()
			{
				СтароеЗначение = -1;
			}

			public АнализаторСтарогоЗначенияBase(int староеЗначение)
			{
				СтароеЗначение = староеЗначение;
			}

			public int СтароеЗначение { get; private set; }

			public bool ЕстьСтароеЗначение
			{
				get { return СтароеЗначение >= 0; }
			}

			/// <summary>
			/// The disk with this number is the one of the old value.
			/// </summary>
			public virtual bool этоСтароеЗначение(int номер)
			{
				return ЕстьСтароеЗначение && номер == СтароеЗначение;
			}
		}

		protected const int GWL_STYLE = -16;
		protected const int WS_VSCROLL = 0x00200000;

		[DllImport("user32.dll")]
		protected static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		protected readonly ВидеоКлиент.IДиалогManager диалогManager;
		protected readonly ISynchronizeInvoke synchronizeInvoke;
		protected IШтукаСВинтами сервер;

		protected Panel panel_Подложка;
		protected Label label_Text;
		protected Button button_OK;

		protected ВинтыViewerBase(ВидеоКлиент.IДиалогManager диалогManager, ISynchronizeInvoke synchronizeInvoke)
		{
			this.диалогManager = диалогManager;
			this.synchronizeInvoke = synchronizeInvoke;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			panel_Подложка = new Panel();
			label_Text = new Label();
			button_OK = new Button();
			panel_Подложка.SuspendLayout();
			SuspendLayout();
			// 
			// panel_Подложка
			// 
			panel_Подложка.BorderStyle = BorderStyle.FixedSingle;
			panel_Подложка.Controls.Add(label_Text);
			panel_Подложка.Controls.Add(button_OK);
			panel_Подложка.Dock = DockStyle.Fill;
			panel_Подложка.Location = new System.Drawing.Point(0, 0);
			panel_Подложка.Name = "panel_Подложка";
			panel_Подложка.Size = new System.Drawing.Size(220, 180);
			panel_Подложка.TabIndex = 0;
			// 
			// label_Text
			// 
			label_Text.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			label_Text.Location = new System.Drawing.Point(3, 3);
			label_Text.Name = "label_Text";
			label_Text.Size = new System.Drawing.Size(214, 34);
			label_Text.TabIndex = 0;
			label_Text.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// button_OK
			// 
			button_OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			button_OK.Location = new System.Drawing.Point(142, 150);
			button_OK.Name = "button_OK";
			button_OK.Size = new System.Drawing.Size(75, 23);
			button_OK.TabIndex = 1;
			button_OK.Text = "OK";
			button_OK.Click += button_OK_Click;
			// 
			// ВинтыViewerBase
			// 
			Controls.Add(panel_Подложка);
			Name = "ВинтыViewerBase";
			Size = new System.Drawing.Size(220, 180);
			panel_Подложка.ResumeLayout(false);
			ResumeLayout(false);
		}

		private void button_OK_Click(object sender, EventArgs e)
		{
			dialogResult = DialogResult.OK;
			Закрыть();
		}

		/// <summary>
		/// Takes the server whose disks are shown; a server bound before is let go first.
		/// </summary>
		public virtual void Bind(IШтукаСВинтами server)
		{
			if (сервер != null && !ReferenceEquals(сервер, server))
				UnBind();
			сервер = server;
			label_Text.Text = server != null ? server.ToLongNameString() : string.Empty;
		}

		public virtual void UnBind()
		{
			сервер = null;
			label_Text.Text = string.Empty;
		}

		public void обновитьСписок()
		{
			обновитьСписок(new АнализаторСтарогоЗначенияBase());
		}

		public void обновитьСписок(int староеЗначение)
		{
			обновитьСписок(new АнализаторСтарогоЗначенияBase(староеЗначение));
		}

		/// <summary>
		/// Asks the server for its disks and fills the list when they come.
		/// </summary>
		protected abstract void обновитьСписок(АнализаторСтарогоЗначенияBase анализатор);

		public override bool Закрыть()
		{
			UnBind();
			return base.Закрыть();
		}
	}
}
