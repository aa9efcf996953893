/*
 * A user control for choosing a camera event type and, for some events, a set of detector zones.
 * The event list holds five fixed strings that a converter maps to and from EEventType. The zones
 * box hosts a zone-selection dialog, and that dialog's change event writes a text form of the
 * chosen zone mask back into the box. Picking an event hides the zones box when Зоны_Visible is
 * false or the event is a signal loss or restore. The event box then fills the freed width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using packetParser;
using ВидеоКлиент.utils.Convertors.События;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Dialogs.События
{
    public class АргументыСобытияДляКамерыДиалог : UserControl
    {
        private System.Windows.Forms.ComboBox comboBoxСобытие;
        private ComboBoxСЛюбойХренью comboBoxЗоны;
        System.ComponentModel.Container components;

        public EEventType Событие
        {
            get
            {
                return СобытиеНаКамере_ПараметрConvertor.convert2EEventType(comboBoxСобытие.SelectedItem as string);
            }
            set
            {
                // The value is selected only if its string is one of the list items; otherwise it
                // falls back to assigning Text.
                var веЩь = СобытиеНаКамере_ПараметрConvertor.convert2string(value);
                if (comboBoxСобытие.Items.Contains(веЩь))
                {
                    comboBoxСобытие.SelectedItem = веЩь;
                    return;
                }
                comboBoxСобытие.Text = веЩь;
            }
        }

        public UInt32 Зоны
        {
            // The cast relies on Хрень still holding the dialog the constructor installed; any
            // other object would make it throw.
            get { return ((ВыборЗонДетектораДиалог)comboBoxЗоны.Хрень).Зоны; }
            set { ((ВыборЗонДетектораДиалог)comboBoxЗоны.Хрень).Зоны = value; }
        }

        public Boolean Зоны_Visible
        {
            // Read only by the selection handler, so a change takes effect at the next event
            // selection.
            get;
            set;
        }

        private IНазванияЗонДетектора названияЗонДетектора;

        public АргументыСобытияДляКамерыДиалог(IНазванияЗонДетектора названияЗонДетектора)
        {
            // Stored before the controls exist; dlg_ЗоныИзменены reuses it to turn a zone mask
            // into display text.
            this.названияЗонДетектора = названияЗонДетектора;
            InitializeComponent();

            comboBoxСобытие.Items.Add("Движение");
            comboBoxСобытие.Items.Add("Тревога");
            comboBoxСобытие.Items.Add("Сигнал потерян");
            comboBoxСобытие.Items.Add("Сигнал восстановлен");
            comboBoxСобытие.Items.Add("Аналитика");
            comboBoxСобытие.SelectedIndexChanged += new EventHandler(comboBoxСобытие_SelectedIndexChanged);

            var dlg = new ВыборЗонДетектораДиалог(названияЗонДетектора);
            dlg.ЗоныИзменены += new ВыбраныЗоныHandler(dlg_ЗоныИзменены);
            comboBoxЗоны.Хрень = dlg;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBoxСобытие = new System.Windows.Forms.ComboBox();
            this.comboBoxЗоны = new ComboBoxСЛюбойХренью();
            this.SuspendLayout();
            // 
            // comboBoxСобытие
            // 
            this.comboBoxСобытие.Dock = System.Windows.Forms.DockStyle.Left;
            this.comboBoxСобытие.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxСобытие.Location = new System.Drawing.Point(0, 0);
            this.comboBoxСобытие.Name = "comboBoxСобытие";
            this.comboBoxСобытие.Size = new System.Drawing.Size(104, 21);
            this.comboBoxСобытие.TabIndex = 0;
            // 
            // comboBoxЗоны
            // 
            this.comboBoxЗоны.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxЗоны.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxЗоны.Dock = System.Windows.Forms.DockStyle.Right;
            this.comboBoxЗоны.Location = new System.Drawing.Point(104, 0);
            this.comboBoxЗоны.Name = "comboBoxЗоны";
            this.comboBoxЗоны.ReadOnly = true;
            this.comboBoxЗоны.Size = new System.Drawing.Size(88, 20);
            this.comboBoxЗоны.TabIndex = 1;
            this.comboBoxЗоны.Text = "";
            this.comboBoxЗоны.Хрень = null;
            // 
            // АргументыСобытияДляКамерыДиалог
            // 
            this.Controls.Add(this.comboBoxЗоны);
            this.Controls.Add(this.comboBoxСобытие);
            this.Name = "АргументыСобытияДляКамерыДиалог";
            this.Size = new System.Drawing.Size(192, 21);
            this.Resize += new System.EventHandler(this.АргументыСобытияДляКамерыДиалог_Resize);
            this.ResumeLayout(false);

        }
        #endregion

        private void dlg_ЗоныИзменены(ВыборЗонДетектораДиалог sender, UInt32 зоны)
        {
            // Runs after the dialog reports a change, so the displayed text follows the mask.
            comboBoxЗоны.Text = ВидеоКлиент.utils.Convertors.События.ЗоныConverter.convertHelper(зоны, названияЗонДетектора);
        }

        private void АргументыСобытияДляКамерыДиалог_Resize(object sender, EventArgs e)
        {
            // Each box gets half the width: 192 gives 96 and 96, while 193 also gives 96 each
            // because of integer division.
            this.comboBoxСобытие.Width = this.Width / 2;
            this.comboBoxЗоны.Width = this.Width / 2;
        }

        private void comboBoxСобытие_SelectedIndexChanged(object sender, EventArgs e)
        {
            string событие = comboBoxСобытие.SelectedItem as string;

            this.comboBoxЗоны.Visible = Зоны_Visible
                && (событие != "Сигнал потерян")
                && (событие != "Сигнал восстановлен");

            // Left docking keeps room for the right-docked zones box; Fill lets the event box take
            // the whole width.
            this.comboBoxСобытие.Dock = this.comboBoxЗоны.Visible ? System.Windows.Forms.DockStyle.Left : System.Windows.Forms.DockStyle.Fill;
        }
    }
}
