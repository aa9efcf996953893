/*
 * Edits up to four daily time zones, three ordinary slots plus a night slot that wraps past
 * midnight, both as coloured bands on a vertical day bar and as start and end time fields.
 * Assigning Зоны copies the given zones into the control's own collection and rebuilds the bands.
 * The spinner adds or removes bands one at a time, splitting or merging neighbouring ranges as it
 * goes. Dragging a band edge writes a pixel position back as a start time, and editing a start
 * field redraws the bar; both paths recompute end times from the starts. Changes from the bar, the
 * spinner and the start fields copy the UI state back into Зоны before ЗоныИзменены is raised, and
 * handlers are detached around programmatic updates so those updates do not re-enter the change
 * logic.
 */
using ВидеоКлиент.Imp;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ВидеоКлиент.utils.Dialogs
{
    /// <summary>
    /// Owns the collection returned by Зоны and keeps it in step with four parallel control lists
    /// and the bands in panel_Сутки. Зоны must be assigned before the bar or spinner is used,
    /// because only init fills those lists.
    /// </summary>
    public class ВременнаяЗонаControl : UserControl, IВременнаяЗонаControl
    {
        /// <summary>
        /// This is a public delegate field rather than an event. It is raised with EventArgs.Empty
        /// only after apply has copied the UI into зоны, so handlers can read Зоны directly.
        /// </summary>
        public EventHandler ЗоныИзменены;
        /// <summary>
        /// Band colours, indexed by the band's position in панели when добавитьЗону inserts it.
        /// Positions 1, 2 and 3 give red, yellow and blue, matching the colour squares of rows one
        /// to three.
        /// </summary>
        private static Color[] цвета = { Color.Black, Color.Red, Color.Yellow, Color.Blue };
        /// <summary>
        /// The same colours ordered by zone slot. Slots 0 to 2 match the row squares red, yellow
        /// and blue, and slot 3, the night zone, is black.
        /// </summary>
        public static readonly Color[] ЦветаПоПорядку = { Color.Red, Color.Yellow, Color.Blue, Color.Black };
        /// <summary>
        /// Created once in the constructor. Setting Зоны copies into this collection rather than
        /// replacing it, so a reference taken from the getter stays current.
        /// </summary>
        ВременныеЗоныCollection зоны;
        private Panel panel_Сутки;
        private Panel panel_НочьНачало;
        private Panel panel_НочьКонец;
        private NumericUpDown числоЗон;
        private GroupBox groupBox;
        private Panel panel_Цвет0;
        private TimeControl времяНачало0;
        private TimeView времяКонец0;
        private Label Начало0;
        private Label Конец0;
        private Label label4;
        private Label label5;
        private Label Конец1;
        private Label Начало1;
        private TimeView времяКонец1;
        private TimeControl времяНачало1;
        private Panel panel_Цвет1;
        private Label Конец2;
        private Label Начало2;
        private TimeView времяКонец2;
        private TimeControl времяНачало2;
        private Panel panel_Цвет2;
        private Label Конец3;
        private Label Начало3;
        private TimeView времяКонец3;
        private TimeControl времяНачало3;
        private Panel panel_Цвет3;
        private GroupBox groupBox_числоВрЗон;
        private Panel panelТретьейЗоны;
        static string[] имена = { "Ночь", "Утро", "День", "Вечер" };

        /// <summary>
        /// Hidden keeps the designer from writing this property into the generated initialization
        /// code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ВременныеЗоныCollection Зоны
        {
            get
            {
                return зоны;
            }
            set
            {
                // A set rebuilds the bands, fields and spinner from value through init. The getter
                // then returns the control's own collection, not value.
                init(value);
            }
        }

        /// <summary>
        /// apply runs first so that any handler reading Зоны sees the current bands and fields.
        /// </summary>
        void OnЗоныИзменены()
        {
            apply();
            if (ЗоныИзменены != null)
                ЗоныИзменены(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the control to its freshly designed state: the lists are emptied and only the
        /// two night panels are left in the bar.
        /// </summary>
        void Done()
        {
            панели.Clear();
            времяНачало.Clear();
            времяКонец.Clear();
            цвет.Clear();
            panel_Сутки.Controls.Clear();
            panel_Сутки.Controls.Add(panel_НочьКонец);
            panel_Сутки.Controls.Add(panel_НочьНачало);
            // The count is reset without firing the handler, so clearing does not call
            // добавитьЗону/удалитьЗону against lists that were just emptied.
            числоЗон.ValueChanged -= new EventHandler(числоЗон_ValueChanged);
            числоЗон.Value = 1;
            числоЗон.ValueChanged += new EventHandler(числоЗон_ValueChanged);
        }

        /// <summary>
        /// Order matters here. Done empties everything, the two night panels become the first and
        /// last bands, and the control lists are rebuilt; only then are values copied and bands
        /// added.
        /// </summary>
        void init(ВременныеЗоныCollection временныеЗоны)
        {
            Done();

            панели.Add(panel_НочьНачало);
            панели.Add(panel_НочьКонец);
            расставитьКонтролыСписках();
            // Copies the enabled flag and start by position, indexing зоны with the same i as the
            // source.
            for (int i = 0; i < временныеЗоны.Length; i++)
            {
                зоны[i].Включена = временныеЗоны[i].Включена;
                зоны[i].Начало = временныеЗоны[i].Начало;
            }

            // The night zone in slot 3 is always enabled, so the zone count is at least one even
            // when the source marks every zone disabled.
            зоны[3].Включена = true; // Последняя зона должна быть обязательно включена
            {
                int кол = 0;
                foreach (IВременнаяЗона временнаяЗона in зоны)
                {
                    TimeControl поле = (TimeControl)времяНачало[временнаяЗона.ПорядковыйНомер];
                    // The shared change handler is detached while a start is loaded, so loading
                    // does not run ОбновитьВид and raise ЗоныИзменены once per field.
                    поле.ValueChanged -= new EventHandler(времяНачало0_ValueChanged);
                    ((ITimeControl)поле).Value = временнаяЗона.Начало;
                    поле.ValueChanged += new EventHandler(времяНачало0_ValueChanged);
                    // Only the number of enabled zones is kept. The added bands map to slots 0 to
                    // кол-2, whichever slots the source had enabled.
                    if (временнаяЗона.Включена) кол++;
                }

                // Bands are added silently (without moving fields) because the start values were
                // just loaded from the collection and must be kept.
                for (int i = 0; i < кол - 1; i++)
                    добавитьЗону(false);
                // The handler is detached while the count is set so that changing it does not add
                // or remove bands a second time.
                числоЗон.ValueChanged -= new EventHandler(числоЗон_ValueChanged);
                числоЗон.Value = кол;
                числоЗон.ValueChanged += new EventHandler(числоЗон_ValueChanged);
            }
            // Lays out the rows, computes the ends and positions the bands from the loaded starts.
            ОбновитьВид();
        }

        /// <summary>
        /// Copies the UI back into зоны. Slots below числоЗон.Value - 1 are enabled, for example
        /// slots 0 and 1 when the spinner shows 3.
        /// </summary>
        void apply()
        {
            foreach (IВременнаяЗона временнаяЗона in зоны)
            {
                if (временнаяЗона.ПорядковыйНомер != 3)
                    временнаяЗона.Включена = временнаяЗона.ПорядковыйНомер < числоЗон.Value - 1;
                else
                    временнаяЗона.Включена = true; // последняя зона обязательно включена
                try
                {
                    // If a start cannot be read, the zone is saved as disabled rather than
                    // aborting the whole apply.
                    временнаяЗона.Начало = ((ITimeControl)времяНачало[временнаяЗона.ПорядковыйНомер]).Value;
                }
                catch (Exception)
                {
                    временнаяЗона.Включена = false;
                }
            }
        }


        /// <summary>
        /// Bands in the bar from top to bottom: the top night panel, one band per ordinary zone,
        /// then the night panel that runs to the bar bottom. Count - 1 therefore equals the zone
        /// count.
        /// </summary>
        ArrayList панели = new ArrayList();
        /// <summary>
        /// Start fields, end fields and colour squares, each indexed by zone slot as set up in
        /// расставитьКонтролыСписках.
        /// </summary>
        ArrayList времяНачало = new ArrayList();
        ArrayList времяКонец = new ArrayList();
        ArrayList цвет = new ArrayList();

        /// <summary>
        /// The lists stay empty until Зоны is set, and the mouse and spinner handlers index into
        /// them.
        /// </summary>
        public ВременнаяЗонаControl()
        {
            InitializeComponent();
            зоны = new ВременныеЗоныCollection();
        }

        /// <summary>
        /// Lists are indexed by zone number: slots 0..2 hold the controls numbered 1..3, and slot 3
        /// holds the *0 controls, which belong to the night zone. All index math in the class
        /// depends on this order.
        /// </summary>
        void расставитьКонтролыСписках()
        {
            времяНачало.Add(времяНачало1);
            времяНачало.Add(времяНачало2);
            времяНачало.Add(времяНачало3);
            времяНачало.Add(времяНачало0);

            времяКонец.Add(времяКонец1);
            времяКонец.Add(времяКонец2);
            времяКонец.Add(времяКонец3);
            времяКонец.Add(времяКонец0);

            цвет.Add(panel_Цвет1);
            цвет.Add(panel_Цвет2);
            цвет.Add(panel_Цвет3);
            цвет.Add(panel_Цвет0);
        }

        #region Component Designer generated code
        /// <summary>
        /// Builds a 24x328 day bar holding the two night panels, a spinner limited to 1..4 zones,
        /// three zone rows 56 pixels apart and a separate night row. Every start field shares one
        /// Validating handler and one ValueChanged handler, and the end fields are read-only.
        /// </summary>
        void InitializeComponent()
        {
            panel_Сутки = new System.Windows.Forms.Panel();
            panel_НочьКонец = new System.Windows.Forms.Panel();
            panel_НочьНачало = new System.Windows.Forms.Panel();
            числоЗон = new System.Windows.Forms.NumericUpDown();
            groupBox = new System.Windows.Forms.GroupBox();
            panelТретьейЗоны = new System.Windows.Forms.Panel();
            Конец0 = new System.Windows.Forms.Label();
            Начало0 = new System.Windows.Forms.Label();
            времяКонец0 = new TimeView();
            времяНачало0 = new TimeControl();
            panel_Цвет0 = new System.Windows.Forms.Panel();
            Конец3 = new System.Windows.Forms.Label();
            Начало3 = new System.Windows.Forms.Label();
            времяКонец3 = new TimeView();
            времяНачало3 = new TimeControl();
            panel_Цвет3 = new System.Windows.Forms.Panel();
            Конец2 = new System.Windows.Forms.Label();
            Начало2 = new System.Windows.Forms.Label();
            времяКонец2 = new TimeView();
            времяНачало2 = new TimeControl();
            panel_Цвет2 = new System.Windows.Forms.Panel();
            Конец1 = new System.Windows.Forms.Label();
            Начало1 = new System.Windows.Forms.Label();
            времяКонец1 = new TimeView();
            времяНачало1 = new TimeControl();
            panel_Цвет1 = new System.Windows.Forms.Panel();
            label4 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            groupBox_числоВрЗон = new System.Windows.Forms.GroupBox();
            panel_Сутки.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(числоЗон)).BeginInit();
            groupBox.SuspendLayout();
            panelТретьейЗоны.SuspendLayout();
            groupBox_числоВрЗон.SuspendLayout();
            SuspendLayout();
            // 
            // panel_Сутки
            // 
            panel_Сутки.BackColor = System.Drawing.Color.Black;
            panel_Сутки.Controls.Add(panel_НочьКонец);
            panel_Сутки.Controls.Add(panel_НочьНачало);
            panel_Сутки.Location = new System.Drawing.Point(8, 8);
            panel_Сутки.Name = "panel_Сутки";
            panel_Сутки.Size = new System.Drawing.Size(24, 328);
            panel_Сутки.TabIndex = 4;
            // 
            // panel_НочьКонец
            // 
            panel_НочьКонец.Anchor = (AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            panel_НочьКонец.BackColor = System.Drawing.Color.Black;
            panel_НочьКонец.Location = new System.Drawing.Point(0, 56);
            panel_НочьКонец.Name = "panel_НочьКонец";
            panel_НочьКонец.Size = new System.Drawing.Size(24, 272);
            panel_НочьКонец.TabIndex = 2;
            panel_НочьКонец.MouseMove += new MouseEventHandler(panel_MouseMove);
            panel_НочьКонец.MouseDown += new MouseEventHandler(panel_MouseDown);
            // 
            // panel_НочьНачало
            // 
            panel_НочьНачало.Anchor = (AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            panel_НочьНачало.BackColor = System.Drawing.Color.Black;
            panel_НочьНачало.Location = new System.Drawing.Point(0, 0);
            panel_НочьНачало.Name = "panel_НочьНачало";
            panel_НочьНачало.Size = new System.Drawing.Size(24, 56);
            panel_НочьНачало.TabIndex = 0;
            panel_НочьНачало.MouseMove += new MouseEventHandler(panel_НачалоСуток_MouseMove);
            panel_НочьНачало.MouseDown += new MouseEventHandler(panel_НачалоСуток_MouseDown);
            // 
            // числоЗон
            // 
            числоЗон.Location = new System.Drawing.Point(88, 16);
            числоЗон.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            числоЗон.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            числоЗон.Name = "числоЗон";
            числоЗон.Size = new System.Drawing.Size(80, 20);
            числоЗон.TabIndex = 5;
            числоЗон.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            числоЗон.ValueChanged += new EventHandler(числоЗон_ValueChanged);
            // 
            // groupBox
            // 
            groupBox.Anchor = (AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            groupBox.Controls.Add(panelТретьейЗоны);
            groupBox.Controls.Add(Конец3);
            groupBox.Controls.Add(Начало3);
            groupBox.Controls.Add(времяКонец3);
            groupBox.Controls.Add(времяНачало3);
            groupBox.Controls.Add(panel_Цвет3);
            groupBox.Controls.Add(Конец2);
            groupBox.Controls.Add(Начало2);
            groupBox.Controls.Add(времяКонец2);
            groupBox.Controls.Add(времяНачало2);
            groupBox.Controls.Add(panel_Цвет2);
            groupBox.Controls.Add(Конец1);
            groupBox.Controls.Add(Начало1);
            groupBox.Controls.Add(времяКонец1);
            groupBox.Controls.Add(времяНачало1);
            groupBox.Controls.Add(panel_Цвет1);
            groupBox.Location = new System.Drawing.Point(40, 72);
            groupBox.Name = "groupBox";
            groupBox.Size = new System.Drawing.Size(224, 240);
            groupBox.TabIndex = 7;
            groupBox.TabStop = false;
            groupBox.Text = "Временные зоны";
            // 
            // panelТретьейЗоны
            // 
            panelТретьейЗоны.Anchor = (AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            panelТретьейЗоны.Controls.Add(Конец0);
            panelТретьейЗоны.Controls.Add(Начало0);
            panelТретьейЗоны.Controls.Add(времяКонец0);
            panelТретьейЗоны.Controls.Add(времяНачало0);
            panelТретьейЗоны.Controls.Add(panel_Цвет0);
            panelТретьейЗоны.Location = new System.Drawing.Point(8, 176);
            panelТретьейЗоны.Name = "panelТретьейЗоны";
            panelТретьейЗоны.Size = new System.Drawing.Size(208, 56);
            panelТретьейЗоны.TabIndex = 20;
            // 
            // Конец0
            // 
            Конец0.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            Конец0.Location = new System.Drawing.Point(32, 32);
            Конец0.Name = "Конец0";
            Конец0.Size = new System.Drawing.Size(48, 16);
            Конец0.TabIndex = 4;
            Конец0.Text = "Конец";
            // 
            // Начало0
            // 
            Начало0.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            Начало0.Location = new System.Drawing.Point(32, 8);
            Начало0.Name = "Начало0";
            Начало0.Size = new System.Drawing.Size(48, 16);
            Начало0.TabIndex = 3;
            Начало0.Text = "Начало";
            // 
            // времяКонец0
            // 
            времяКонец0.Anchor = (AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            времяКонец0.Location = new System.Drawing.Point(80, 32);
            времяКонец0.Name = "времяКонец0";
            времяКонец0.ReadOnly = true;
            времяКонец0.SecsVisible = true;
            времяКонец0.Size = new System.Drawing.Size(120, 20);
            времяКонец0.TabIndex = 0;
            времяКонец0.Value = System.TimeSpan.Parse("00:00:00");
            времяКонец0.Минуты = 0;
            времяКонец0.Секунды = 0;
            времяКонец0.Часы = 0;
            // 
            // времяНачало0
            // 
            времяНачало0.Anchor = (AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            времяНачало0.Location = new System.Drawing.Point(80, 8);
            времяНачало0.Name = "времяНачало0";
            времяНачало0.ReadOnly = false;
            времяНачало0.SecsEnabled = false;
            времяНачало0.Size = new System.Drawing.Size(120, 20);
            времяНачало0.TabIndex = 1;
            времяНачало0.Value = System.TimeSpan.Parse("00:00:00");
            времяНачало0.Минуты = 0;
            времяНачало0.Секунды = 0;
            времяНачало0.Часы = 0;
            времяНачало0.Validating += new CancelEventHandler(времяНачало3_Validating);
            времяНачало0.ValueChanged += new EventHandler(времяНачало0_ValueChanged);
            // 
            // panel_Цвет0
            // 
            panel_Цвет0.BackColor = System.Drawing.Color.Black;
            panel_Цвет0.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            panel_Цвет0.Location = new System.Drawing.Point(0, 16);
            panel_Цвет0.Name = "panel_Цвет0";
            panel_Цвет0.Size = new System.Drawing.Size(24, 24);
            panel_Цвет0.TabIndex = 0;
            // 
            // Конец3
            // 
            Конец3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            Конец3.Location = new System.Drawing.Point(40, 152);
            Конец3.Name = "Конец3";
            Конец3.Size = new System.Drawing.Size(48, 16);
            Конец3.TabIndex = 19;
            Конец3.Text = "Конец";
            // 
            // Начало3
            // 
            Начало3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            Начало3.Location = new System.Drawing.Point(40, 128);
            Начало3.Name = "Начало3";
            Начало3.Size = new System.Drawing.Size(48, 16);
            Начало3.TabIndex = 18;
            Начало3.Text = "Начало";
            // 
            // времяКонец3
            // 
            времяКонец3.Anchor = (AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            времяКонец3.Location = new System.Drawing.Point(88, 152);
            времяКонец3.Name = "времяКонец3";
            времяКонец3.ReadOnly = true;
            времяКонец3.SecsVisible = true;
            времяКонец3.Size = new System.Drawing.Size(120, 20);
            времяКонец3.TabIndex = 0;
            времяКонец3.Value = System.TimeSpan.Parse("00:00:00");
            времяКонец3.Минуты = 0;
            времяКонец3.Секунды = 0;
            времяКонец3.Часы = 0;
            // 
            // времяНачало3
            // 
            времяНачало3.Anchor = (AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            времяНачало3.Location = new System.Drawing.Point(88, 128);
            времяНачало3.Name = "времяНачало3";
            времяНачало3.ReadOnly = false;
            времяНачало3.SecsEnabled = false;
            времяНачало3.Size = new System.Drawing.Size(120, 20);
            времяНачало3.TabIndex = 16;
            времяНачало3.Value = System.TimeSpan.Parse("00:00:00");
            времяНачало3.Минуты = 0;
            времяНачало3.Секунды = 0;
            времяНачало3.Часы = 0;
            времяНачало3.Validating += new CancelEventHandler(времяНачало3_Validating);
            времяНачало3.ValueChanged += new EventHandler(времяНачало0_ValueChanged);
            // 
            // panel_Цвет3
            // 
            panel_Цвет3.BackColor = System.Drawing.Color.Blue;
            panel_Цвет3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            panel_Цвет3.Location = new System.Drawing.Point(8, 136);
            panel_Цвет3.Name = "panel_Цвет3";
            panel_Цвет3.Size = new System.Drawing.Size(24, 24);
            panel_Цвет3.TabIndex = 15;
            // 
            // Конец2
            // 
            Конец2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            Конец2.Location = new System.Drawing.Point(40, 96);
            Конец2.Name = "Конец2";
            Конец2.Size = new System.Drawing.Size(48, 16);
            Конец2.TabIndex = 14;
            Конец2.Text = "Конец";
            // 
            // Начало2
            // 
            Начало2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            Начало2.Location = new System.Drawing.Point(40, 72);
            Начало2.Name = "Начало2";
            Начало2.Size = new System.Drawing.Size(48, 16);
            Начало2.TabIndex = 13;
            Начало2.Text = "Начало";
            // 
            // времяКонец2
            // 
            времяКонец2.Anchor = (AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            времяКонец2.Location = new System.Drawing.Point(88, 96);
            времяКонец2.Name = "времяКонец2";
            времяКонец2.ReadOnly = true;
            времяКонец2.SecsVisible = true;
            времяКонец2.Size = new System.Drawing.Size(120, 20);
            времяКонец2.TabIndex = 0;
            времяКонец2.Value = System.TimeSpan.Parse("00:00:00");
            времяКонец2.Минуты = 0;
            времяКонец2.Секунды = 0;
            времяКонец2.Часы = 0;
            // 
            // времяНачало2
            // 
            времяНачало2.Anchor = (AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            времяНачало2.Location = new System.Drawing.Point(88, 72);
            времяНачало2.Name = "времяНачало2";
            времяНачало2.ReadOnly = false;
            времяНачало2.SecsEnabled = false;
            времяНачало2.Size = new System.Drawing.Size(120, 20);
            времяНачало2.TabIndex = 11;
            времяНачало2.Value = System.TimeSpan.Parse("00:00:00");
            времяНачало2.Минуты = 0;
            времяНачало2.Секунды = 0;
            времяНачало2.Часы = 0;
            времяНачало2.Validating += new CancelEventHandler(времяНачало3_Validating);
            времяНачало2.ValueChanged += new EventHandler(времяНачало0_ValueChanged);
            // 
            // panel_Цвет2
            // 
            panel_Цвет2.BackColor = System.Drawing.Color.Yellow;
            panel_Цвет2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            panel_Цвет2.Location = new System.Drawing.Point(8, 80);
            panel_Цвет2.Name = "panel_Цвет2";
            panel_Цвет2.Size = new System.Drawing.Size(24, 24);
            panel_Цвет2.TabIndex = 10;
            // 
            // Конец1
            // 
            Конец1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            Конец1.Location = new System.Drawing.Point(40, 40);
            Конец1.Name = "Конец1";
            Конец1.Size = new System.Drawing.Size(48, 16);
            Конец1.TabIndex = 9;
            Конец1.Text = "Конец";
            // 
            // Начало1
            // 
            Начало1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            Начало1.Location = new System.Drawing.Point(40, 16);
            Начало1.Name = "Начало1";
            Начало1.Size = new System.Drawing.Size(48, 16);
            Начало1.TabIndex = 8;
            Начало1.Text = "Начало";
            // 
            // времяКонец1
            // 
            времяКонец1.Anchor = (AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            времяКонец1.Location = new System.Drawing.Point(88, 40);
            времяКонец1.Name = "времяКонец1";
            времяКонец1.ReadOnly = true;
            времяКонец1.SecsVisible = true;
            времяКонец1.Size = new System.Drawing.Size(120, 20);
            времяКонец1.TabIndex = 0;
            времяКонец1.Value = System.TimeSpan.Parse("00:00:00");
            времяКонец1.Минуты = 0;
            времяКонец1.Секунды = 0;
            времяКонец1.Часы = 0;
            // 
            // времяНачало1
            // 
            времяНачало1.Anchor = (AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            времяНачало1.Location = new System.Drawing.Point(88, 16);
            времяНачало1.Name = "времяНачало1";
            времяНачало1.ReadOnly = false;
            времяНачало1.SecsEnabled = false;
            времяНачало1.Size = new System.Drawing.Size(120, 20);
            времяНачало1.TabIndex = 6;
            времяНачало1.Value = System.TimeSpan.Parse("00:00:00");
            времяНачало1.Минуты = 0;
            времяНачало1.Секунды = 0;
            времяНачало1.Часы = 0;
            времяНачало1.Validating += new CancelEventHandler(времяНачало3_Validating);
            времяНачало1.ValueChanged += new EventHandler(времяНачало0_ValueChanged);
            // 
            // panel_Цвет1
            // 
            panel_Цвет1.BackColor = System.Drawing.Color.Red;
            panel_Цвет1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            panel_Цвет1.Location = new System.Drawing.Point(8, 24);
            panel_Цвет1.Name = "panel_Цвет1";
            panel_Цвет1.Size = new System.Drawing.Size(24, 24);
            panel_Цвет1.TabIndex = 5;
            // 
            // label4
            // 
            label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label4.Location = new System.Drawing.Point(32, 8);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(40, 16);
            label4.TabIndex = 8;
            label4.Text = "00:00";
            // 
            // label5
            // 
            label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label5.Location = new System.Drawing.Point(32, 320);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(40, 16);
            label5.TabIndex = 9;
            label5.Text = "00:00";
            // 
            // groupBox_числоВрЗон
            // 
            groupBox_числоВрЗон.Anchor = (AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            groupBox_числоВрЗон.Controls.Add(числоЗон);
            groupBox_числоВрЗон.Location = new System.Drawing.Point(40, 24);
            groupBox_числоВрЗон.Name = "groupBox_числоВрЗон";
            groupBox_числоВрЗон.Size = new System.Drawing.Size(224, 40);
            groupBox_числоВрЗон.TabIndex = 10;
            groupBox_числоВрЗон.TabStop = false;
            groupBox_числоВрЗон.Text = "Число временных зон";
            // 
            // ВременнаяЗонаControl
            // 
            BackColor = System.Drawing.SystemColors.Control;
            Controls.Add(label5);
            Controls.Add(groupBox);
            Controls.Add(groupBox_числоВрЗон);
            Controls.Add(panel_Сутки);
            Controls.Add(label4);
            Name = "ВременнаяЗонаControl";
            Size = new System.Drawing.Size(272, 344);
            panel_Сутки.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(числоЗон)).EndInit();
            groupBox.ResumeLayout(false);
            panelТретьейЗоны.ResumeLayout(false);
            groupBox_числоВрЗон.ResumeLayout(false);
            ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Moves the top edge to bar coordinate y while keeping the bottom edge fixed. A panel at
        /// 56 with height 272 moved to 100 gets height 228 and still ends at 328.
        /// </summary>
        void изменитьНачалоПанели(Panel panel, int y)
        {
            int новвысота = panel.Size.Height + (panel.Location.Y - y);
            panel.Location = new Point(panel.Location.X, y);
            panel.Size = new Size(panel.Size.Width, новвысота);
        }
        /// <summary>
        /// Here y is a height measured from the panel's own top, so callers pass a difference of
        /// bar coordinates.
        /// </summary>
        void изменитьКонецПанели(Panel panel, int y)
        {
            panel.Size = new Size(panel.Size.Width, y);
        }

        /// <summary>
        /// Handles the top night panel, which sits at Y 0, so e.Y is also a bar coordinate. The
        /// boundary below this panel moves to the pointer.
        /// </summary>
        void panel_НачалоСуток_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                SuspendLayout();
                // Clicks at or above the top of the bar are ignored, as are clicks past the end of
                // the following band, so a boundary can never move past its neighbour.
                if (e.Y <= 0) return;
                int ы = панели.IndexOf(sender);
                Panel панель2 = (Panel)панели[ы + 1];
                if (e.Y >= ((Panel)sender).Size.Height + панель2.Size.Height)
                    return;
                изменитьКонецПанели((Panel)sender, e.Y);
                if (панели.Count >= ы + 1)
                    изменитьНачалоПанели(панель2, e.Y);
                // The band below maps to slot 0, or to the night slot 3 when only one zone exists
                // and that band is the last one.
                ЗначенияСКонтролаВПоле((Panel)панели[ы + 1]);
                OnЗоныИзменены();
            }
            finally
            {
                ResumeLayout();
            }

        }

        /// <summary>
        /// Holding the left button repeats the press on every move, so the boundary follows a drag.
        /// </summary>
        void panel_НачалоСуток_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                panel_НачалоСуток_MouseDown(sender, e);
        }

        /// <summary>
        /// Moves this band's top to the pointer. e.Y is relative to the band, so the bar position
        /// is Location.Y + e.Y. A band at 100 clicked at e.Y 20 moves its top to 120, and a band
        /// above it starting at 56 gets height 64.
        /// </summary>
        void panel_MouseDown(object sender, MouseEventArgs e)
        {
            // With one zone there is no inner boundary to move.
            if (числоЗон.Value < 2)
                return;
            Panel панель = (Panel)sender;
            try
            {
                SuspendLayout();
                int ы = панели.IndexOf(sender);
                if (ы - 1 >= 0)
                {
                    Panel панель1 = (Panel)панели[ы - 1];
                    // The boundary may not move above the start of the band above it or beyond
                    // this band's own bottom, so bands never overlap or reach a negative height.
                    if (панель.Location.Y + e.Y <= панель1.Location.Y)
                        return;
                    if (e.Y >= панель.Size.Height)
                        return;
                    изменитьКонецПанели(панель1, панель.Location.Y + e.Y - панель1.Location.Y);
                }
                изменитьНачалоПанели(панель, панель.Location.Y + e.Y);
                // Writes the new top back as the start of this band's slot and recomputes the ends
                // before the change is reported.
                ЗначенияСКонтролаВПоле(панель);
                OnЗоныИзменены();
            }
            finally
            {
                ResumeLayout();
            }


        }

        void panel_MouseMove(object sender, MouseEventArgs e)
        {
            if (числоЗон.Value < 2)
            {
                if (((Control)sender).Cursor != Cursors.Default)
                    ((Control)sender).Cursor = Cursors.Default;
                return;
            }
            // Only the top 4 pixels of a band act as a drag handle, shown with the split cursor.
            if (e.Y < 4)
                ((Control)sender).Cursor = Cursors.HSplit;
            else
                ((Control)sender).Cursor = Cursors.Default;

            // A left-button move anywhere in the band moves its top to the pointer, not only a
            // move inside the 4-pixel handle.
            if (e.Button == MouseButtons.Left)
                panel_MouseDown(sender, e);
        }

        /// <summary>
        /// Walks the band count one step at a time toward the spinner's value. It sets the spinner
        /// to each intermediate count because добавитьЗону and удалитьЗону read it. Going from 1 to
        /// 3 sets 2 and adds a band, then sets 3 and adds another.
        /// </summary>
        void числоЗон_ValueChanged(object sender, EventArgs e)
        {
            decimal цель = числоЗон.Value;
            // Detached because the loop assigns the spinner itself.
            числоЗон.ValueChanged -= new EventHandler(числоЗон_ValueChanged);
            while (панели.Count - 1 != цель)
            {
                числоЗон.Value = панели.Count - 1 + (панели.Count - 1 < цель ? 1 : -1);
                if (панели.Count - 1 < числоЗон.Value)
                    добавитьЗону(true);
                else
                    удалитьЗону();
            }
            числоЗон.ValueChanged += new EventHandler(числоЗон_ValueChanged);
            ОбновитьВид();
            OnЗоныИзменены();
        }

        /// <summary>
        /// Row layout comes first, then the ends are computed from the starts, then the bands are
        /// positioned from the starts.
        /// </summary>
        void ОбновитьВид()
        {
            отсечьВыключенныеЗоны();
            пересчитатьКонцы();
            ЗначенияСПолейВКонтрол();
        }

        void отсечьВыключенныеЗоны()
        {
            // Rows are shown only when there is more than one zone. With 3 zones the group is 176
            // pixels high and the night row moves to 118, below rows one and two.
            groupBox.Visible = (числоЗон.Value > 1);
            groupBox.Size = new Size(groupBox.Size.Width, YкоординатаЗоны((int)числоЗон.Value) + 2);
            panelТретьейЗоны.Location = new Point(panelТретьейЗоны.Location.X, YкоординатаЗоны((int)(числоЗон.Value - 1)));
        }
        int YкоординатаЗоны(int номерЗоны)
        {
            // Each zone row is 56 pixels high with a 6-pixel offset, and the night row is placed
            // below the last enabled row.
            return 56 * номерЗоны + 6;
        }
        /// <summary>
        /// Removes the band just above the final night band, which is the last one added. The
        /// caller has already lowered the spinner, so номерЗоны is the slot being dropped.
        /// </summary>
        void удалитьЗону()
        {
            int i = панели.Count - 2;
            Panel p = (Panel)панели[i];
            панели.RemoveAt(i);
            Panel p2 = (Panel)панели[i];
            panel_Сутки.Controls.Remove(p);
            // When only the night zone remains, both its start and the first zone's start reset to
            // midnight so it covers the whole day.
            int номерЗоны = (int)числоЗон.Value - 1, номерПрошлойЗоны = номерЗоны - 1;
            if (номерПрошлойЗоны < 0)
            {
                ((ITimeControl)времяНачало[3]).Value = new TimeSpan(0);
                ((ITimeControl)времяНачало[0]).Value = new TimeSpan(0);
                return;
            }
            ((ITimeControl)времяКонец[номерПрошлойЗоны]).Value = ((ITimeControl)времяКонец[номерЗоны]).Value;
        }
        /// <summary>
        /// Inserts a new band just before the last one. With обновитьПоля false, as in init, only
        /// the band is added and no start is changed.
        /// </summary>
        void добавитьЗону(bool обновитьПоля)
        {
            Panel p = new Panel();
            int позиция = панели.Count - 1;
            Panel p1 = (Panel)панели[позиция];
            панели.Insert(позиция, p);
            // The new band goes just before the final night band. цвета is indexed by its position
            // in панели, which lines up with the colours of the zone rows.
            p.BackColor = цвета[позиция]; // панели [1..N-3]
            p.MouseDown += new MouseEventHandler(panel_MouseDown);
            p.MouseMove += new MouseEventHandler(panel_MouseMove);
            panel_Сутки.Controls.Add(p);
            if (!обновитьПоля) return;
            // The spinner already shows the new count, so номер is the new slot and номерПрошлой
            // is the slot being split. Going to 3 zones splits slot 0 into slot 1; going to 2
            // zones splits the night slot 3 into slot 0.
            int номер = (int)числоЗон.Value - 2, номерПрошлой = номер - 1;
            if (номерПрошлой < 0) номерПрошлой = 3;
            TimeSpan timespan = new TimeSpan(0);
            while (true)
            {
                // The previous zone must be at least about two minutes long before it can be
                // split. Each pass widens it by a minute until it is. A zero length is read as a
                // full day, so a single zone covering the whole day can always be halved.
                timespan = ((ITimeControl)времяКонец[номерПрошлой]).Value.Subtract(((ITimeControl)времяНачало[номерПрошлой]).Value);
                if (timespan.Ticks < 0) timespan = timespan.Negate();
                if (timespan.Ticks == 0) timespan = new TimeSpan(1, 0, 0, 0);
                if (timespan >= new TimeSpan(0, 1, 59)) break;
                раздвинутьЗону(номерПрошлой); // Короче 2 минут - не принимаю
                // либо сократилась смежная, либо раздвинулась последняя
            }
            // The new zone takes the second half of the previous zone, with a one-minute floor. A
            // 4h previous zone starting 06:00 gives the new zone a start of 08:00.
            TimeSpan dts = new TimeSpan(timespan.Ticks / 2);
            if (dts.TotalMinutes < 1) dts = new TimeSpan(0, 1, 0);
            // If the previous slot is the night zone (index 3, greater than номер), the new zone
            // takes over the night start and the night start moves later by dts, so the night zone
            // keeps the later half.
            if (номер > номерПрошлой)
                ((ITimeControl)времяНачало[номер]).Value = ((ITimeControl)времяНачало[номерПрошлой]).Value.Add(dts);
            else
            {
                ((ITimeControl)времяНачало[номер]).Value = ((ITimeControl)времяНачало[номерПрошлой]).Value;
                ((ITimeControl)времяНачало[номерПрошлой]).Value = ((ITimeControl)времяНачало[номер]).Value.Add(dts);
            }
            // Ends are recomputed from the new starts before the bands are moved to them.
            пересчитатьКонцы();
            ЗначенияСПолейВКонтрол();
        }

        /// <summary>
        /// Widening prefers to take a minute from the night zone by moving its start later, as long
        /// as that stays before 23:58:59. Otherwise it takes a minute from the zones above.
        /// </summary>
        void раздвинутьЗону(int индексЗоны)
        {
            // Здесь принцип следующий: в ночную зону можно без вопросов вдвинуть.
            // Иначе - в ночную. Иначе - в смежную сверху
            if (((ITimeControl)времяНачало[3]).Value < new TimeSpan(23, 58, 59))
            {
                ((ITimeControl)времяНачало[3]).Value = ((ITimeControl)времяНачало[3]).Value.Add(new TimeSpan(0, 1, 0));
                ((ITimeControl)времяКонец[индексЗоны]).Value = ((ITimeControl)времяНачало[3]).Value.Subtract(new TimeSpan(0, 0, 1));
            }
            else
                раздвинутьЗонуВверх(индексЗоны);
        }

        /// <summary>
        /// Takes one minute from the zone above by moving this zone's start and that zone's end
        /// earlier. It recurses upward first when the upper zone is itself under about two minutes,
        /// so a minute is freed there before it is taken.
        /// </summary>
        void раздвинутьЗонуВверх(int индексЗоны)
        {
            // The zone above slot 0 is the night slot 3.
            int верх = индексЗоны - 1;
            if (верх < 0) верх = 3;
            TimeSpan timespan = ((ITimeControl)времяНачало[индексЗоны]).Value.Subtract(((ITimeControl)времяНачало[верх]).Value);
            // When the zone above is shorter than 1:59, it first takes a minute from its own upper
            // neighbour, so the minute taken next does not leave it empty. A zero or negative gap
            // does not recurse.
            if (timespan.Ticks > 0 && timespan < new TimeSpan(0, 1, 59))
                раздвинутьЗонуВверх(верх);
            ((ITimeControl)времяНачало[индексЗоны]).Value = ((ITimeControl)времяНачало[индексЗоны]).Value.Subtract(new TimeSpan(0, 1, 0));
            ((ITimeControl)времяКонец[верх]).Value = ((ITimeControl)времяКонец[верх]).Value.Subtract(new TimeSpan(0, 1, 0));
        }

        int sec2pixel(double sec)
        {
            // Seconds scale linearly onto the bar height: with a 328-pixel bar, 12:00 (43200 s)
            // maps to pixel 164.
            return (int)((sec / (24.0 * 60.0 * 60.0)) * panel_Сутки.Size.Height);
        }

        /// <summary>
        /// Positions the bands from the start fields. Band i starts at slot i - 1 and the band
        /// above is sized to reach it. The last band starts at the night start while its bottom
        /// stays at the bar's bottom edge.
        /// </summary>
        void ЗначенияСПолейВКонтрол()
        {
            for (int i = 1; i < панели.Count - 1; i++)
            {
                double dbl = ((ITimeControl)времяНачало[i - 1]).Value.TotalSeconds;
                double spw = sec2pixel(dbl);
                изменитьНачалоПанели((Panel)панели[i], sec2pixel(dbl));
                int ы = панели.IndexOf(панели[i]);
                if (ы - 1 >= 0)
                {
                    Panel панель1 = (Panel)панели[ы - 1];
                    изменитьКонецПанели(панель1, ((Panel)панели[i]).Location.Y - панель1.Location.Y);
                }
            }
            double dbl3 = ((ITimeControl)времяНачало[3]).Value.TotalSeconds;
            sec2pixel(dbl3);
            изменитьНачалоПанели((Panel)панели[панели.Count - 1], sec2pixel(dbl3));
            int ы3 = панели.IndexOf(панели[панели.Count - 1]);
            if (ы3 - 1 >= 0)
            {
                Panel панель1 = (Panel)панели[ы3 - 1];
                изменитьКонецПанели(панель1, ((Panel)панели[панели.Count - 1]).Location.Y - панель1.Location.Y);
            }
        }

        /// <summary>
        /// The inverse of sec2pixel, truncated to whole seconds: pixel 164 of 328 gives 43200,
        /// which is 12:00.
        /// </summary>
        int pixel2sec(int pixels)
        {
            return (int)(((double)pixels / (double)panel_Сутки.Size.Height) * (24.0 * 60.0 * 60.0));
        }


        /// <summary>
        /// Turns a band's top into a start time, stores it in that band's slot, then refreshes the
        /// end fields.
        /// </summary>
        void ЗначенияСКонтролаВПоле(Panel панель)
        {
            TimeSpan ts = new TimeSpan(0, 0, pixel2sec(панель.Location.Y));
            int ы = панели.IndexOf(панель);
            // Maps a band to its start field: the last band is the night zone (slot 3), and band k
            // otherwise maps to slot k-1.
            if (ы == панели.Count - 1)
                ы = 3;
            else
                --ы;
            // The top night panel at index 0 would map to -1, so it is clamped to slot 0.
            if (ы < 0) ы = 0;
            ((ITimeControl)времяНачало[ы]).Value = ts;
            пересчитатьКонцы();
        }

        /// <summary>
        /// Recomputes all four end fields from the current start fields through the shared static
        /// routine.
        /// </summary>
        void пересчитатьКонцы()
        {
            IВременнаяЗона[] временныеЗоны = new IВременнаяЗона[4];
            TimeSpan[] времяКонцаЗоны = new TimeSpan[временныеЗоны.Length];
            for (int i = 0; i < временныеЗоны.Length; i++)
                временныеЗоны[i] = new ВидеоКлиент.Imp.ЛокальнаяВременнаяЗона(i, ((ITimeControl)времяНачало[i]).Value, (i < числоЗон.Value - 1));
            пересчитатьКонцыВременныхЗон(new ВременныеЗоныCollection(временныеЗоны), ref времяКонцаЗоны);
            for (int i = 0; i < временныеЗоны.Length; i++)
                ((ITimeControl)времяКонец[i]).Value = времяКонцаЗоны[i];
        }

        /// <summary>
        /// Computes end times for all zones, with the last slot (index Length-1) treated as the
        /// night zone that wraps past midnight. Each zone ends one second before the next enabled
        /// zone starts, so zones 08:00 and 12:00 give an end of 11:59:59 for the first. Disabled
        /// zones between them are skipped.
        /// </summary>
        public static void пересчитатьКонцыВременныхЗон(ВременныеЗоныCollection зоны, ref TimeSpan[] зоны_Конец)
        {
            TimeSpan dt = new TimeSpan(0, 0, 1);
            int count = зоны.Length - 1;
            // Disabled ordinary zones still get an end, computed the same way.
            for (int z = 0; z < count; z++)
            {
                // The search for the next enabled zone stops at count, and the night zone is
                // always treated as present, so z1 never runs past the array.
                int z1 = System.Math.Min(z + 1, count);
                // For z = 0 with slots 1 and 2 disabled, z1 skips to 3, so zone 0 ends one second
                // before the night start: 21:59:59 for a night start of 22:00.
                while (z1 < count && !зоны[z1].Включена)
                    ++z1;
                TimeSpan начПред = зоны[z].Начало;
                TimeSpan начЗавтрашнего = зоны[z1].Начало;
                TimeSpan konec = начЗавтрашнего.Subtract(dt);
                // If the next start is not at least a minute after this start, the end is forced
                // to start+59s so a zone never ends before it begins. A start of 10:00 with the
                // next at 10:00:30 gives 10:00:59.
                if (konec < начПред || konec.Subtract(начПред).TotalMinutes < 1)
                    konec = начПред.Add(new TimeSpan(0, 0, 59));
                зоны_Конец[z] = konec;
            }
            // The night zone ends one second before the first zone starts. If the first zone
            // starts at 00:00 the subtraction goes negative and the end wraps to 23:59:59.
            TimeSpan начПолНоч = зоны[0].Начало;
            // A first zone at 06:00 gives a night end of 05:59:59.
            TimeSpan concПолНоч = начПолНоч.Subtract(dt);
            if (concПолНоч.TotalSeconds < 0)
                concПолНоч = new TimeSpan(23, 59, 59);
            зоны_Конец[count] = concПолНоч;
        }

        /// <summary>
        /// Shared by all four start fields; the slot comes from the sender's position in
        /// времяНачало.
        /// </summary>
        void времяНачало3_Validating(object sender, CancelEventArgs e)
        {
            int номерЗоны = времяНачало.IndexOf(sender);
            // Fields of disabled zones are not checked. An enabled start must fall between one
            // minute after the previous enabled start and one minute before the next, or before
            // midnight for the night zone. Otherwise focus is held in the field.
            if (номерЗоны >= числоЗон.Value - 1 && номерЗоны != 3)
                return;
            TimeSpan score = new TimeSpan(0L);
            score = ((ITimeControl)sender).Value;
            TimeSpan timespan = new TimeSpan(0L);
            TimeSpan timespan2 = new TimeSpan(0L);
            // With 3 zones, slot 1 must lie between slot 0's start plus a minute and the night
            // start minus a minute. Slot 0 has 00:00 as its lower bound, and the night slot must
            // come after slot 1's start plus a minute.
            int n = номерЗоны + 1;
            if (n >= числоЗон.Value - 1)
                n = 3;
            int n2 = номерЗоны - 1;
            if (n2 >= числоЗон.Value - 1)
                n2 = (int)числоЗон.Value - 2;
            if (номерЗоны == 3)
                timespan = new TimeSpan(1, 0, 0, 0);
            else
            {
                timespan = ((ITimeControl)времяНачало[n]).Value;
                timespan = timespan.Subtract(new TimeSpan(0, 1, 0));
            }
            if (n2 < 0)
                timespan2 = new TimeSpan(0, 0, 0);
            else
            {
                timespan2 = ((ITimeControl)времяНачало[n2]).Value;
                timespan2 = timespan2.Add(new TimeSpan(0, 1, 0));
            }
            if (score.CompareTo(timespan2) < 0)
            {
                e.Cancel = true;
                return;
            }
            if (timespan.CompareTo(score) < 0)
            {
                e.Cancel = true;
                return;
            }
            // Only an accepted value redraws the bar; ЗоныИзменены is not raised here.
            ОбновитьВид();
        }

        /// <summary>
        /// Shared by all start fields: redraws from the fields and reports the change.
        /// </summary>
        void времяНачало0_ValueChanged(object sender, EventArgs e)
        {
            ОбновитьВид();
            OnЗоныИзменены();
        }

    }

}
