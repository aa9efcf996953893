/*
 * Lets the user set each of seven input and eight output pins to checked, unchecked or
 * indeterminate using three-state checkboxes, and packs those choices into one integer. The
 * constructor collects the boxes into two arrays in pin order and hooks every box to one handler.
 * That handler raises ВыборПиновИзменён with the packed value from Event_args. The property's
 * setter restores the boxes from a stored value. SetNames relabels the boxes from a device's pin
 * lists, and the resize handler keeps the two group boxes side by side.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ВидеоКлиент.Imp.Hardware;

namespace ВидеоКлиент.utils.Dialogs.События
{
    public class ВыборПиновДиалог : UserControl
    {
        private System.Windows.Forms.CheckBox checkBox1i;
        private System.Windows.Forms.CheckBox checkBox2i;
        private System.Windows.Forms.CheckBox checkBox3i;
        private System.Windows.Forms.CheckBox checkBox4i;
        private System.Windows.Forms.CheckBox checkBox7i;
        private System.Windows.Forms.CheckBox checkBox6i;
        private System.Windows.Forms.CheckBox checkBox5i;
        private System.Windows.Forms.GroupBox groupBoxInpit;
        private System.Windows.Forms.GroupBox groupBoxOutput;
        private System.Windows.Forms.CheckBox checkBox8o;
        private System.Windows.Forms.CheckBox checkBox7o;
        private System.Windows.Forms.CheckBox checkBox6o;
        private System.Windows.Forms.CheckBox checkBox5o;
        private System.Windows.Forms.CheckBox checkBox3o;
        private System.Windows.Forms.CheckBox checkBox4o;
        private System.Windows.Forms.CheckBox checkBox1o;
        private System.Windows.Forms.CheckBox checkBox2o;

        /// <summary>
        /// Array order, not designer order, decides which bit each box maps to in Event_args.
        /// </summary>
        private CheckBox[] входа;
        private CheckBox[] выхода;
        public event ВыборПиновИзменёнHandler ВыборПиновИзменён;

        public ВыборПиновДиалог()
        {
            InitializeComponent();

            входа = new CheckBox[] {checkBox1i,checkBox2i,checkBox3i,checkBox4i,checkBox5i,checkBox6i,checkBox7i};
            выхода = new CheckBox[] {checkBox1o, checkBox2o, checkBox3o, checkBox4o, checkBox5o, checkBox6o, checkBox7o, checkBox8o};

            foreach (var w in входа)
            {
                w.CheckStateChanged += checkBox_CheckStateChanged;
            }
            foreach (var w in выхода)
            {
                w.CheckStateChanged += checkBox_CheckStateChanged;
            }
        }

        /// <summary>
        /// Bits 0–15 say a pin is selected and bits 16–31 give its required state; an indeterminate
        /// box sets neither bit. For example, input 1 checked gives 0x10001 and output 1 unchecked
        /// gives 0x100.
        /// </summary>
        public int Event_args
        {
            get
            {
                int r = 0;
                int pin = 0x1;
                int mask = 0x10000;

                for (int i = 0; i < 16; i++, pin <<= 1, mask <<= 1)
                {
                    // Bit 7 has no box because there are only seven inputs, so outputs start at
                    // bit 8 and i % 8 maps them to indices 0–7.
                    if (pin == 0x80) continue;
                    var chk = i < входа.Length ? входа[i] : выхода[i % 8];

                    switch (chk.CheckState)
                    {
                        case CheckState.Checked:
                            r |= pin;
                            r |= mask;
                            break;
                        case CheckState.Unchecked:
                            r |= pin;
                            break;
                    }
                }

                return r;

            }

            // A clear low bit makes the box indeterminate whatever its high bit is; each box whose
            // state changes raises ВыборПиновИзменён.
            set
            {
                int pin = 0x1;
                int mask = 0x10000;
                for (int i = 0; i < 16; i++, pin <<= 1, mask <<= 1)
                {
                    if (pin == 0x80) continue;
                    var chk = i < входа.Length ? входа[i] : выхода[i % 8];
                    if((value & pin) != 0)
                    {
                        chk.CheckState = (value & mask) == 0 ? CheckState.Unchecked : CheckState.Checked;
                    }
                    else
                    {
                        chk.CheckState = CheckState.Indeterminate;
                    }

                }

            }
        }

        private void InitializeComponent()
        {
            this.checkBox1i = new System.Windows.Forms.CheckBox();
            this.checkBox2i = new System.Windows.Forms.CheckBox();
            this.checkBox3i = new System.Windows.Forms.CheckBox();
            this.checkBox4i = new System.Windows.Forms.CheckBox();
            this.checkBox7i = new System.Windows.Forms.CheckBox();
            this.checkBox6i = new System.Windows.Forms.CheckBox();
            this.checkBox5i = new System.Windows.Forms.CheckBox();
            this.groupBoxInpit = new System.Windows.Forms.GroupBox();
            this.groupBoxOutput = new System.Windows.Forms.GroupBox();
            this.checkBox8o = new System.Windows.Forms.CheckBox();
            this.checkBox7o = new System.Windows.Forms.CheckBox();
            this.checkBox6o = new System.Windows.Forms.CheckBox();
            this.checkBox5o = new System.Windows.Forms.CheckBox();
            this.checkBox3o = new System.Windows.Forms.CheckBox();
            this.checkBox4o = new System.Windows.Forms.CheckBox();
            this.checkBox1o = new System.Windows.Forms.CheckBox();
            this.checkBox2o = new System.Windows.Forms.CheckBox();
            this.groupBoxInpit.SuspendLayout();
            this.groupBoxOutput.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBox1i
            // 
            this.checkBox1i.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox1i.Checked = true;
            this.checkBox1i.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox1i.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox1i.Location = new System.Drawing.Point(8, 16);
            this.checkBox1i.Name = "checkBox1i";
            this.checkBox1i.Size = new System.Drawing.Size(112, 16);
            this.checkBox1i.TabIndex = 0;
            this.checkBox1i.Text = "Вход 1";
            this.checkBox1i.ThreeState = true;
            // 
            // checkBox2i
            // 
            this.checkBox2i.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox2i.Checked = true;
            this.checkBox2i.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox2i.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox2i.Location = new System.Drawing.Point(8, 32);
            this.checkBox2i.Name = "checkBox2i";
            this.checkBox2i.Size = new System.Drawing.Size(112, 16);
            this.checkBox2i.TabIndex = 1;
            this.checkBox2i.Text = "Вход 2";
            this.checkBox2i.ThreeState = true;
            // 
            // checkBox3i
            // 
            this.checkBox3i.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox3i.Checked = true;
            this.checkBox3i.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox3i.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox3i.Location = new System.Drawing.Point(8, 48);
            this.checkBox3i.Name = "checkBox3i";
            this.checkBox3i.Size = new System.Drawing.Size(112, 16);
            this.checkBox3i.TabIndex = 3;
            this.checkBox3i.Text = "Вход 3";
            this.checkBox3i.ThreeState = true;
            // 
            // checkBox4i
            // 
            this.checkBox4i.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox4i.Checked = true;
            this.checkBox4i.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox4i.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox4i.Location = new System.Drawing.Point(8, 64);
            this.checkBox4i.Name = "checkBox4i";
            this.checkBox4i.Size = new System.Drawing.Size(112, 16);
            this.checkBox4i.TabIndex = 2;
            this.checkBox4i.Text = "Вход 4";
            this.checkBox4i.ThreeState = true;
            // 
            // checkBox7i
            // 
            this.checkBox7i.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox7i.Checked = true;
            this.checkBox7i.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox7i.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox7i.Location = new System.Drawing.Point(8, 112);
            this.checkBox7i.Name = "checkBox7i";
            this.checkBox7i.Size = new System.Drawing.Size(112, 16);
            this.checkBox7i.TabIndex = 6;
            this.checkBox7i.Text = "Вход 7";
            this.checkBox7i.ThreeState = true;
            // 
            // checkBox6i
            // 
            this.checkBox6i.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox6i.Checked = true;
            this.checkBox6i.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox6i.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox6i.Location = new System.Drawing.Point(8, 96);
            this.checkBox6i.Name = "checkBox6i";
            this.checkBox6i.Size = new System.Drawing.Size(112, 16);
            this.checkBox6i.TabIndex = 5;
            this.checkBox6i.Text = "Вход 6";
            this.checkBox6i.ThreeState = true;
            // 
            // checkBox5i
            // 
            this.checkBox5i.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox5i.Checked = true;
            this.checkBox5i.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox5i.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox5i.Location = new System.Drawing.Point(8, 80);
            this.checkBox5i.Name = "checkBox5i";
            this.checkBox5i.Size = new System.Drawing.Size(112, 16);
            this.checkBox5i.TabIndex = 4;
            this.checkBox5i.Text = "Вход 5";
            this.checkBox5i.ThreeState = true;
            // 
            // groupBoxInpit
            // 
            this.groupBoxInpit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxInpit.Controls.Add(this.checkBox7i);
            this.groupBoxInpit.Controls.Add(this.checkBox6i);
            this.groupBoxInpit.Controls.Add(this.checkBox5i);
            this.groupBoxInpit.Controls.Add(this.checkBox3i);
            this.groupBoxInpit.Controls.Add(this.checkBox4i);
            this.groupBoxInpit.Controls.Add(this.checkBox1i);
            this.groupBoxInpit.Controls.Add(this.checkBox2i);
            this.groupBoxInpit.Location = new System.Drawing.Point(0, 0);
            this.groupBoxInpit.Name = "groupBoxInpit";
            this.groupBoxInpit.Size = new System.Drawing.Size(128, 150);
            this.groupBoxInpit.TabIndex = 8;
            this.groupBoxInpit.TabStop = false;
            this.groupBoxInpit.Text = "Входные";
            // 
            // groupBoxOutput
            // 
            this.groupBoxOutput.Controls.Add(this.checkBox8o);
            this.groupBoxOutput.Controls.Add(this.checkBox7o);
            this.groupBoxOutput.Controls.Add(this.checkBox6o);
            this.groupBoxOutput.Controls.Add(this.checkBox5o);
            this.groupBoxOutput.Controls.Add(this.checkBox3o);
            this.groupBoxOutput.Controls.Add(this.checkBox4o);
            this.groupBoxOutput.Controls.Add(this.checkBox1o);
            this.groupBoxOutput.Controls.Add(this.checkBox2o);
            this.groupBoxOutput.Dock = System.Windows.Forms.DockStyle.Right;
            this.groupBoxOutput.Location = new System.Drawing.Point(128, 0);
            this.groupBoxOutput.Name = "groupBoxOutput";
            this.groupBoxOutput.Size = new System.Drawing.Size(128, 150);
            this.groupBoxOutput.TabIndex = 9;
            this.groupBoxOutput.TabStop = false;
            this.groupBoxOutput.Text = "Выходные";
            // 
            // checkBox8o
            // 
            this.checkBox8o.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox8o.Checked = true;
            this.checkBox8o.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox8o.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox8o.Location = new System.Drawing.Point(8, 128);
            this.checkBox8o.Name = "checkBox8o";
            this.checkBox8o.Size = new System.Drawing.Size(112, 16);
            this.checkBox8o.TabIndex = 7;
            this.checkBox8o.Text = "Выход 8";
            this.checkBox8o.ThreeState = true;
            // 
            // checkBox7o
            // 
            this.checkBox7o.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox7o.Checked = true;
            this.checkBox7o.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox7o.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox7o.Location = new System.Drawing.Point(8, 112);
            this.checkBox7o.Name = "checkBox7o";
            this.checkBox7o.Size = new System.Drawing.Size(112, 16);
            this.checkBox7o.TabIndex = 6;
            this.checkBox7o.Text = "Выход 7";
            this.checkBox7o.ThreeState = true;
            // 
            // checkBox6o
            // 
            this.checkBox6o.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox6o.Checked = true;
            this.checkBox6o.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox6o.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox6o.Location = new System.Drawing.Point(8, 96);
            this.checkBox6o.Name = "checkBox6o";
            this.checkBox6o.Size = new System.Drawing.Size(112, 16);
            this.checkBox6o.TabIndex = 5;
            this.checkBox6o.Text = "Выход 6";
            this.checkBox6o.ThreeState = true;
            // 
            // checkBox5o
            // 
            this.checkBox5o.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox5o.Checked = true;
            this.checkBox5o.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox5o.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox5o.Location = new System.Drawing.Point(8, 80);
            this.checkBox5o.Name = "checkBox5o";
            this.checkBox5o.Size = new System.Drawing.Size(112, 16);
            this.checkBox5o.TabIndex = 4;
            this.checkBox5o.Text = "Выход 5";
            this.checkBox5o.ThreeState = true;
            // 
            // checkBox3o
            // 
            this.checkBox3o.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox3o.Checked = true;
            this.checkBox3o.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox3o.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox3o.Location = new System.Drawing.Point(8, 48);
            this.checkBox3o.Name = "checkBox3o";
            this.checkBox3o.Size = new System.Drawing.Size(112, 16);
            this.checkBox3o.TabIndex = 3;
            this.checkBox3o.Text = "Выход 3";
            this.checkBox3o.ThreeState = true;
            // 
            // checkBox4o
            // 
            this.checkBox4o.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox4o.Checked = true;
            this.checkBox4o.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox4o.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox4o.Location = new System.Drawing.Point(8, 64);
            this.checkBox4o.Name = "checkBox4o";
            this.checkBox4o.Size = new System.Drawing.Size(112, 16);
            this.checkBox4o.TabIndex = 2;
            this.checkBox4o.Text = "Выход 4";
            this.checkBox4o.ThreeState = true;
            // 
            // checkBox1o
            // 
            this.checkBox1o.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox1o.Checked = true;
            this.checkBox1o.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox1o.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox1o.Location = new System.Drawing.Point(8, 16);
            this.checkBox1o.Name = "checkBox1o";
            this.checkBox1o.Size = new System.Drawing.Size(112, 16);
            this.checkBox1o.TabIndex = 0;
            this.checkBox1o.Text = "Выход 1";
            this.checkBox1o.ThreeState = true;
            // 
            // checkBox2o
            // 
            this.checkBox2o.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox2o.Checked = true;
            this.checkBox2o.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.checkBox2o.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBox2o.Location = new System.Drawing.Point(8, 32);
            this.checkBox2o.Name = "checkBox2o";
            this.checkBox2o.Size = new System.Drawing.Size(112, 16);
            this.checkBox2o.TabIndex = 1;
            this.checkBox2o.Text = "Выход 2";
            this.checkBox2o.ThreeState = true;
            // 
            // ВыборПиновДиалог
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.groupBoxInpit);
            this.Controls.Add(this.groupBoxOutput);
            this.Name = "ВыборПиновДиалог";
            this.Size = new System.Drawing.Size(256, 150);
            this.Resize += new System.EventHandler(this.ВыборПиновДиалог_Resize);
            this.groupBoxInpit.ResumeLayout(false);
            this.groupBoxOutput.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Expects at most seven input pins and eight output pins, or the indexing throws; extra
        /// boxes keep their old labels.
        /// </summary>
        public void SetNames(Адам адам)
        {
            var ins = адам.InPins;
            var outs = адам.OutPins;
            if (ins == null || outs == null) return;
            int n = 0;
            foreach (Pin p in ins)
            {
                входа[n++].Text = p.ToString();
            }
            n = 0;
            foreach (Pin p in outs)
            {
                выхода[n++].Text = p.ToString();
            }
        }

        /// <summary>
        /// Sends the whole packed value, not just the box that changed.
        /// </summary>
        private void checkBox_CheckStateChanged(object sender, EventArgs e)
        {
            if (ВыборПиновИзменён != null)
                ВыборПиновИзменён(this, Event_args);
        }

        private void ВыборПиновДиалог_Resize(object sender, System.EventArgs e)
        {
            // Locks the height to the group box; setting Height raises Resize again, and that pass
            // then splits the width.
            if (this.Height != groupBoxInpit.Height)
            {
                this.Height = groupBoxInpit.Height;
                return;
            }

            groupBoxInpit.Width = this.Width / 2;
            groupBoxOutput.Width = this.Width / 2;
        }
    }
}
