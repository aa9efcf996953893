/*
 * Shows a vehicle owner's details in a read-only grid with the vehicle's image below it, or a
 * one-column message table when no description is loaded. SetMessage and SetDescription re-post
 * themselves to the UI thread when called from another thread, then switch the grid between two
 * tables that live as long as the control. SetDescription decodes the image bytes into
 * _loadedBitmap, and SetLoadedBitmap, also run on every resize, puts a scaled copy into the
 * picture box and disposes the copy it replaces. Double-clicking opens the full image in a dialog
 * whose bounds are read from and saved to project options.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Alrelin.AppFramework.BaseControls;
using Alrelin.Auto.Core.Options;
using Alrelin.BL.BD;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.Extentions.Loging;

namespace Alrelin.Auto.Controls
{
    public class CarNoRegControl : UserControl
	{
		private PictureBox pictureBox1;
		private ParedDataGrid dataGrid1;
		private System.ComponentModel.IContainer components;
		private GroupBox groupBox;
		private Panel panel1;
		/// <summary>
		/// Single-column table shown when no description is loaded; SetMessage rewrites its rows
		/// but does not switch the grid to it.
		/// </summary>
		private DataTable _emptyTable;
		/// <summary>
		/// Key/value rows for the loaded description; reused and cleared on each SetDescription.
		/// </summary>
		private DataTable _workTable;
		ToolTip toolTip1;
		/// <summary>
		/// The parameterless form enables the image dialog on double-click.
		/// </summary>
		public CarNoRegControl() : this(true)
		{
		}

		/// <summary>
		/// When false, the double-click handler returns at once.
		/// </summary>
		private bool _imageShowAccept;

		public CarNoRegControl(bool imageShowAccept)
		{
			InitializeComponent();
			pictureBox1.BackColor = DefaultColor.Value;
			dataGrid1.AllowNavigation = false;
			dataGrid1.ColumnHeaderVisible = false;
			Dock = DockStyle.Fill;
			_workTable = new DataTable("Информация");
			_workTable.Columns.Add("ключ");
			_workTable.Columns.Add("значение");
			_emptyTable = new DataTable("empty");
			_emptyTable.Columns.Add("нет");
			_emptyTable.Rows.Add("номер не зарегистрирован");
			dataGrid1.DataSource = _emptyTable;
			// Placeholder loaded from an embedded resource; it is shared across calls, so
			// SetLoadedBitmap never disposes it.
			_nonePicBitmap = new Bitmap(typeof(CarNoRegControl), "nonePic.bmp");
			_imageShowAccept = imageShowAccept;
		}

        delegate void SetMessageDelegate(string message);

		/// <summary>
		/// From another thread this queues itself with BeginInvoke and returns before the rows
		/// change. Text with '\n' becomes one row per line, so "a\nb" gives two rows. A null
		/// message leaves the table empty.
		/// </summary>
		public void SetMessage(string message)
		{
			if (InvokeRequired) {
                SetMessageDelegate method = SetMessage;
				BeginInvoke(method, new object[] { message });
				return;
			}
			_emptyTable.Rows.Clear();
			if (message != null) {
				string[] messages = message.Split(new char[] { '\n' });
				if(messages!=null && messages.Length>1)
                {
					foreach (string s in messages)
					{
						_emptyTable.Rows.Add(s);
					}
					return;
				}
				_emptyTable.Rows.Add(message);
			}
		}

		#region Управление контролом

		private delegate void SetDescriptionHandler(AutoOwnerEx description);

		private Bitmap _loadedBitmap;
		private Bitmap _nonePicBitmap;
		private AutoOwnerEx _loadedDsc;
		/// <summary>
		/// Uses the same thread marshalling as SetMessage. The previous decoded bitmap is disposed
		/// first, so _loadedBitmap holds only the current description's image.
		/// </summary>
		public void SetDescription(AutoOwnerEx description)
		{
			if (InvokeRequired) {
				SetDescriptionHandler method = SetDescription;
				BeginInvoke(method, new object[] { description });
				return;
			}
			if (_loadedBitmap != null) {
				_loadedBitmap.Dispose();
				_loadedBitmap = null;
			}
			_loadedDsc = description;

			// Null clears the description, but the placeholder and empty table are applied only if
			// the grid is not already showing the empty table.
			if (description == null) {
				if (dataGrid1.DataSource != _emptyTable) {
                    SetLoadedBitmap();
					dataGrid1.DataSource = _emptyTable;
				}
				return;
			}

			// Seven rows in a fixed order; the grid height set below fits exactly seven.
			_workTable.Rows.Clear();
			_workTable.Rows.Add("владелец", description.OwnerName);
			_workTable.Rows.Add("марка", description.Mark);
			_workTable.Rows.Add("модель", description.Model);
			_workTable.Rows.Add("цвет", description.Color);
            _workTable.Rows.Add("доступ", description.groupDescription.GroupAccess.ToString());
            _workTable.Rows.Add("группа", description.groupDescription.PrintableName);

            var groupInformation = description.groupDescription.Information;
            // An empty information string is stored as null, so the cell holds no value instead of
            // empty text.
            if (groupInformation == "")
            {
                groupInformation = null;
            }
            _workTable.Rows.Add("информация", groupInformation);
			// Only non-empty bytes are decoded. A decoding error is logged and leaves
			// _loadedBitmap null, so the placeholder is shown.
			if (description.ImageBytes.Length != 0) {
				try {
					_loadedBitmap = Alrelin.BL.BD.ImageConverter.GetBitmap(description.ImageBytes, false);
				}
				catch (Exception error) {
					Log.AddLog(error);
				}
			}
            SetLoadedBitmap();
			// Seven rows plus 12 px; with a row height of 16 this gives 124 px.
			dataGrid1.Height = dataGrid1.PreferredRowHeight * 7 + 12;
			if (dataGrid1.DataSource != _workTable) {
				dataGrid1.DataSource = _workTable;
			} 
		}

        /// <summary>
        /// Rescales the current image so it fits the new picture box size.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            SetLoadedBitmap();
        }

        /// <summary>
        /// The scale factor is the larger of the width and height ratios, so the copy fits the box
        /// and keeps its aspect ratio. For example, 640x480 in a 282x205 box gives ratios 2.27 and
        /// 2.34, so the copy is 273x205. Smaller images are enlarged: 100x50 gives 282x141.
        /// </summary>
        private void SetLoadedBitmap()
        {
            var oldImage = pictureBox1.Image; 
            if (_loadedBitmap != null)
            {
                double sizeRelation;
                try
                {
                    sizeRelation = Math.Max((double)(_loadedBitmap.Width) / pictureBox1.Width,
                                            (double)(_loadedBitmap.Height) / pictureBox1.Height);
                    // A zero-width or zero-height box makes a ratio infinite or NaN. The code then
                    // falls back to the ratio of the non-zero side, or to 1, which keeps the
                    // original size.
                    if (Double.IsInfinity(sizeRelation) || Double.IsNaN(sizeRelation))
                    {
                        if (pictureBox1.Width != 0)
                        {
                            sizeRelation = ((double)(_loadedBitmap.Width)) / pictureBox1.Width;
                        }
                        else if (pictureBox1.Height != 0)
                        {
                            sizeRelation = ((double)(_loadedBitmap.Height)) / pictureBox1.Height;
                        }
                        else
                        {
                            sizeRelation = 1;
                        }
                    }
                }
                catch (Exception error)
                {
                    sizeRelation = 1;
                    Log.AddLog(error, "Неожидаемая ошибка при вычислении размера изображения");
                }
                pictureBox1.Image = new Bitmap(_loadedBitmap, new Size((int)Math.Floor(_loadedBitmap.Width / sizeRelation),
                                                                       (int)Math.Floor(_loadedBitmap.Height / sizeRelation)));
            }
            else
            {
                if (oldImage != _nonePicBitmap)
                {
                    pictureBox1.Image = _nonePicBitmap;
                }
            }
            // Images that replace an earlier one are scaled copies owned by this control and are
            // disposed. The shared placeholder is kept.
            if (oldImage != _nonePicBitmap) {
                try
                {
                    if (oldImage != null)
                    oldImage.Dispose();
                }
                catch (Exception error)
                {
                    Log.AddLog(error);
                }
            }
        }

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// The grid is docked at the top of the group box and the picture box fills the panel below
		/// it. One double-click handler serves both the picture box and the control.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.dataGrid1 = new Alrelin.AppFramework.BaseControls.ParedDataGrid();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
            this.groupBox.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(282, 205);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.toolTip1.SetToolTip(this.pictureBox1, "Изображение, соответствующее номеру. Двойной щелчок для увеличения.");
            this.pictureBox1.DoubleClick += new System.EventHandler(this.pictureBox1_DoubleClick);
            // 
            // dataGrid1
            // 
            this.dataGrid1.AllowSorting = false;
            this.dataGrid1.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGrid1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGrid1.CaptionVisible = false;
            this.dataGrid1.ColumnHeadersVisible = false;
            this.dataGrid1.ColumnHeaderVisible = true;
            this.dataGrid1.DataMember = "";
            this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Top;
            this.dataGrid1.Enabled = false;
            this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid1.Location = new System.Drawing.Point(3, 16);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.ReadOnly = true;
            this.dataGrid1.RowHeadersVisible = false;
            this.dataGrid1.Size = new System.Drawing.Size(282, 112);
            this.dataGrid1.TabIndex = 1;
            // 
            // groupBox
            // 
            this.groupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox.Controls.Add(this.panel1);
            this.groupBox.Controls.Add(this.dataGrid1);
            this.groupBox.Location = new System.Drawing.Point(8, 8);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(288, 336);
            this.groupBox.TabIndex = 11;
            this.groupBox.TabStop = false;
            this.groupBox.Text = "Информация";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 128);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(282, 205);
            this.panel1.TabIndex = 11;
            // 
            // CarNoRegControl
            // 
            this.Controls.Add(this.groupBox);
            this.Name = "CarNoRegControl";
            this.Size = new System.Drawing.Size(304, 352);
            this.DoubleClick += new System.EventHandler(this.pictureBox1_DoubleClick);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
            this.groupBox.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }


		#endregion

		/// <summary>
		/// Returns the last description passed to SetDescription, or null if there is none or it
		/// was cleared.
		/// </summary>
		public AutoOwnerEx GetOwner()
		{
			return _loadedDsc;
		}

		const int _minColumnWidth = 20;

        /// <summary>
        /// Raised just before the image dialog opens, with this control as sender and null
        /// arguments.
        /// </summary>
        public event EventHandler ImageBeginShow;

		private void pictureBox1_DoubleClick(object sender, EventArgs e)
		{
			if (!_imageShowAccept) {
				return;
			}
			Image picBitmap = pictureBox1.Image;
			if (_loadedDsc == null || _loadedDsc.ImageBytes == null || _loadedDsc.ImageBytes.Length == 0) {
				return;
			}

            if (ImageBeginShow != null) ImageBeginShow(this, null);

            // The dialog shows a full-size bitmap decoded again from the description's bytes, not
            // the scaled copy in the picture box.
            using (ImageForm form = new ImageForm(Alrelin.BL.BD.ImageConverter.GetBitmap(_loadedDsc.ImageBytes, false))) {
                var storage = ProjectOptions.Instance.Common.ImageFormBounds.Options;
                Rectangle imageFormBounds = storage.Bounds;
				// With no stored bounds, the dialog opens at the picture box's top-left corner on
				// screen; the box is docked, so its Location is (0,0).
				if (imageFormBounds.IsEmpty) {
					form.Location = pictureBox1.PointToScreen(pictureBox1.Location);
				}
				else {
					form.Bounds = imageFormBounds;
				}
				form.TopMost = true;
				form.ShowDialog(this);
				// Bounds are saved only if they changed and the dialog was not maximized, so a
				// maximized size is never stored.
				if (form.Bounds != imageFormBounds && form.WindowState != FormWindowState.Maximized) {
                    storage.Bounds = form.Bounds;
				}
			}
		}
	}
}
