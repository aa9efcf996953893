/*
 * A tabbed dialog whose events list and macros list always work on the same server. The
 * constructor hands each list its services, links macro deletions and renames to the events list,
 * and takes the designer's pages out of the tab control. Binding a server subscribes to its
 * disconnect event, picks the visible pages from the server's rights and passes the server to both
 * lists. Unbinding, closing and the disconnect handler must get both lists to agree; if the events
 * list refuses, the macros list is bound back to the server.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.Dialogs;
using MyMenu;
using vi;
using Control = System.Windows.Forms.Control;
using IMessageBoxManager = CommonControls.Dialogs.IMessageBoxManager;

#endregion

namespace ВидеоКлиент.utils.Dialogs
{
    /// <summary>
    /// Dialog that edits events and macros of one server at a time; it follows the active server
    /// and closes itself when that server disconnects.
    /// </summary>
    public class МакросыИСобытияДиалог : ДиалогBase, IСлушательСменыАктивногоСервера
    {
        private SafeTabControl tabControl;
        private TabPage tabPage_Макросы;
        private TabPage tabPage_События;
        private СписокМакросовДиалог списокМакросов;
        private СписокСобытийДиалог списокСобытий;
        /// <summary>
        /// Locked only in отвязатьсяОтСервера, through TimedLock.
        /// </summary>
        private readonly vi.NamedObject SyncRoot = new vi.NamedObject("МакросыИСобытияДиалог.SyncRoot");
        private System.Windows.Forms.Panel panel_Подложка;
        private System.Windows.Forms.Button button_Закрыть;
        private System.Windows.Forms.Label label_Text;

        /// <summary>
        /// Holds the designer pages in their designer order (События, Макросы); pages are re-added
        /// from here.
        /// </summary>
        private TabPage[] списокЗакладок;

        private IObjectsInspector инспекторОбъектов;

        /// <summary>
        /// Null while the dialog is unbound; set in привязатьсяКСерверу and cleared in
        /// отвязатьсяОтСервера and Закрыть.
        /// </summary>
        private ВидеоКлиент.Imp.Сервер сервер;

        public МакросыИСобытияДиалог(IMessageBoxManager messageBoxManager, IHotKeysManager hotKeysManager,
            IObjectsInspector инспекторОбъектов, ILogSystem logSystem, ВидеоКлиент.Imp.ДиспетчерСерверов диспетчерСерверов)
        {
            this.инспекторОбъектов = инспекторОбъектов;

            InitializeComponent();
            списокМакросов.MessageBoxManager = messageBoxManager;
            списокМакросов.ObjectsInspector = инспекторОбъектов;
            списокСобытий.MessageBoxManager = messageBoxManager;
            списокСобытий.HotKeysManager = hotKeysManager;
            списокСобытий.LogSystem = logSystem;
            списокСобытий.ObjectsInspector = инспекторОбъектов;
            списокСобытий.ImageList = инспекторОбъектов.ImageList;
            списокСобытий.ДиспетчерСерверов = диспетчерСерверов;
            // Init is called only after every dependency above has been assigned to the events
            // list.
            списокСобытий.Init();
            // The designer-built pages are remembered here and then removed, so pages are added
            // per server according to its rights.
            списокЗакладок = new TabPage[tabControl.TabPages.Count];
            for (int i = 0; i < tabControl.TabPages.Count; i++)
                списокЗакладок[i] = tabControl.TabPages[i];
            tabControl.TabPages.Clear();
            // Deleting or renaming a macro makes the events list refresh its macro references.
            списокМакросов.МакросУдалён += списокСобытий.OnСписокМакросовИзменён;
            списокМакросов.МакросПереименован += списокСобытий.OnСписокМакросовИзменён;
	    // Gives the macros list this control as its target for marshalling calls.
	    списокМакросов.SynchronizeInvoke = this;
        }

        public void привязатьсяКСерверу(ВидеоКлиент.Imp.Сервер сервер)
        {
            // A server that is not ready leaves the dialog and its current binding unchanged.
            if (!сервер.Готов) return;
            // Rebinding happens only after both lists let go of the old server; if either refuses,
            // the dialog stays on the old one.
            if (сервер != null && сервер.Версия.ПоддерживаемМакросы && !отвязатьсяОтСервера()) return;

            this.сервер = сервер;
            // Each binding adds one subscription, which отвязатьсяОтСервера or Закрыть removes.
            сервер.СерверОтключён += new ВидеоКлиент.Imp.IСерверПлеераHandler(сервер_СерверОтключён);
            // The server's string form is shown inside quotes in the header.
            label_Text.Text = "События и макросы на сервере \"" + сервер + "\"";
            foreach (TabPage tabPage in списокЗакладок)
            {
                // Without configuration rights only the events page is shown; the macros page is
                // removed.
                bool add = сервер.МожемНастраивать || tabPage == tabPage_События;
                // Example: with rights, pages are added in stored order, giving События then
                // Макросы; without rights, only События remains.
                if (add && !tabControl.TabPages.Contains(tabPage))
                    tabControl.TabPages.Add(tabPage);
                else if (!add && tabControl.TabPages.Contains(tabPage))
                    tabControl.TabPages.Remove(tabPage);
            }
            // Both lists receive the same server, so their macro references agree.
            списокСобытий.привязатьсяКСерверу(сервер);
            списокМакросов.привязатьсяКСерверу(сервер);
        }

        private bool отвязатьсяОтСервера()
        {
            // Both the disconnect path and server switching come here, so the release runs under
            // the lock.
            using (TimedLock.Lock(SyncRoot))
            {
                if (сервер == null) return true;
                // The macros list is released first; if the events list then refuses, macros are
                // bound back so both stay on the same server.
                if (списокМакросов.отвязатьсяОтСервера())
                {
                    if (списокСобытий.отвязатьсяОтСервера())
                    {
                        сервер.СерверОтключён -= сервер_СерверОтключён;
                        сервер = null;
                        return true;
                    }
                    списокМакросов.привязатьсяКСерверу(сервер);
                }
                return false;
            }
        }

        /// <summary>
        /// Builds the layout; both tab pages created here are the ones saved by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel_Подложка = new System.Windows.Forms.Panel();
            this.tabControl = new MyMenu.SafeTabControl();
            this.tabPage_События = new System.Windows.Forms.TabPage();
            this.списокСобытий = new СписокСобытийДиалог();
            this.tabPage_Макросы = new System.Windows.Forms.TabPage();
            this.списокМакросов = new СписокМакросовДиалог();
            this.button_Закрыть = new System.Windows.Forms.Button();
            this.label_Text = new System.Windows.Forms.Label();
            this.panel_Подложка.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPage_События.SuspendLayout();
            this.tabPage_Макросы.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_Подложка
            // 
            this.panel_Подложка.BackColor = System.Drawing.SystemColors.Control;
            this.panel_Подложка.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel_Подложка.Controls.Add(this.tabControl);
            this.panel_Подложка.Controls.Add(this.button_Закрыть);
            this.panel_Подложка.Controls.Add(this.label_Text);
            this.panel_Подложка.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Подложка.Location = new System.Drawing.Point(0, 0);
            this.panel_Подложка.Name = "panel_Подложка";
            this.panel_Подложка.Size = new System.Drawing.Size(440, 288);
            this.panel_Подложка.TabIndex = 0;
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPage_События);
            this.tabControl.Controls.Add(this.tabPage_Макросы);
            this.tabControl.Location = new System.Drawing.Point(0, 40);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(436, 244);
            this.tabControl.TabIndex = 7;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPage_События
            // 
            this.tabPage_События.Controls.Add(this.списокСобытий);
            this.tabPage_События.Location = new System.Drawing.Point(4, 22);
            this.tabPage_События.Name = "tabPage_События";
            this.tabPage_События.Size = new System.Drawing.Size(428, 218);
            this.tabPage_События.TabIndex = 0;
            this.tabPage_События.Text = "События";
            // 
            // списокСобытий
            // 
            this.списокСобытий.Dock = System.Windows.Forms.DockStyle.Fill;
            this.списокСобытий.Location = new System.Drawing.Point(0, 0);
            this.списокСобытий.Name = "списокСобытий";
            this.списокСобытий.Size = new System.Drawing.Size(428, 218);
            this.списокСобытий.TabIndex = 0;
            // 
            // tabPage_Макросы
            // 
            this.tabPage_Макросы.Controls.Add(this.списокМакросов);
            this.tabPage_Макросы.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Макросы.Name = "tabPage_Макросы";
            this.tabPage_Макросы.Size = new System.Drawing.Size(428, 218);
            this.tabPage_Макросы.TabIndex = 1;
            this.tabPage_Макросы.Text = "Макросы";
            // 
            // списокМакросов
            // 
            this.списокМакросов.Dock = System.Windows.Forms.DockStyle.Fill;
            this.списокМакросов.Location = new System.Drawing.Point(0, 0);
            this.списокМакросов.Name = "списокМакросов";
            this.списокМакросов.Size = new System.Drawing.Size(428, 218);
            this.списокМакросов.TabIndex = 0;
            // 
            // button_Закрыть
            // 
            this.button_Закрыть.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Закрыть.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_Закрыть.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.button_Закрыть.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button_Закрыть.Location = new System.Drawing.Point(420, 0);
            this.button_Закрыть.Name = "button_Закрыть";
            this.button_Закрыть.Size = new System.Drawing.Size(16, 16);
            this.button_Закрыть.TabIndex = 5;
            this.button_Закрыть.Text = "X";
            this.button_Закрыть.Click += new System.EventHandler(this.button_Закрыть_Click);
            // 
            // label_Text
            // 
            this.label_Text.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_Text.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label_Text.Location = new System.Drawing.Point(8, 8);
            this.label_Text.Name = "label_Text";
            this.label_Text.Size = new System.Drawing.Size(408, 28);
            this.label_Text.TabIndex = 6;
            // 
            // МакросыИСобытияДиалог
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel_Подложка);
            this.Name = "МакросыИСобытияДиалог";
            this.Size = new System.Drawing.Size(440, 288);
            this.panel_Подложка.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPage_События.ResumeLayout(false);
            this.tabPage_Макросы.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        public override void ShowDialog(Control parent, CommonControls.Dialogs.IДиалогManager dialogManager, Action<IДиалог, CommonControls.Dialogs.IДиалогManager> продолжение)
        {
            base.ShowDialog(parent, dialogManager, продолжение);
            // The events page is the first page after binding, so the drag strategy starts on,
            // matching the rule in tabControl_SelectedIndexChanged.
            инспекторОбъектов.НоваяСтратегияПеретаскивания = true;
        }

        public override bool Закрыть()
        {
            // Closing may be refused by either list; a refusal from events rebinds macros, leaving
            // the dialog open and consistent.
            if (списокМакросов.Закрыть())
            {
                if (списокСобытий.Закрыть())
                {
                    // Does the same unsubscribe and reset as отвязатьсяОтСервера, but without
                    // taking the lock.
                    if (сервер != null)
                        сервер.СерверОтключён -= сервер_СерверОтключён;
                    сервер = null;
                    return base.Закрыть();
                }
                // The macros list is rebound only when a server is still held; an unbound dialog
                // leaves it released.
                if (сервер != null)
                    списокМакросов.привязатьсяКСерверу(сервер);
            }
            return false;
        }

        private void button_Закрыть_Click(object sender, EventArgs e)
        {
            // The close button reports Cancel even though its designer DialogResult is OK.
            dialogResult = DialogResult.Cancel;
            // The result is ignored; if either list refuses, the dialog simply stays open.
            Закрыть();
        }

        public void сменаСервера(Imp.Сервер сервер)
        {
            // Servers without macro support are ignored, so the dialog stays on the previous
            // server.
            if (сервер != this.сервер && сервер.Версия.ПоддерживаемМакросы)
                привязатьсяКСерверу(сервер);
        }

        private void сервер_СерверОтключён(Imp.IСерверПлеера sender)
        {
            // The disconnect event may arrive off the UI thread; the handler is reposted to the
            // control's thread before touching controls.
            if (InvokeRequired)
            {
                // BeginInvoke queues the call and returns at once, so this handler runs again on
                // the UI thread with the same sender.
                BeginInvoke(new ВидеоКлиент.Imp.IСерверПлеераHandler(сервер_СерверОтключён), sender);
                return;
            }
            // A later repost after the dialog already let go of the server does nothing.
            if (сервер == null) return;
            // The unbind result is not checked; Закрыть still asks both lists. If the unbind
            // succeeded, сервер is null, so a refusal in Закрыть does not rebind macros.
            отвязатьсяОтСервера();
            Закрыть();
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The new drag strategy is on only while the events page is selected.
            инспекторОбъектов.НоваяСтратегияПеретаскивания = tabControl.SelectedTab == tabPage_События;
        }
    }
}
