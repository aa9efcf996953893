/*
 * Shows a drop-down list of the view names that the view manager marks as real-time and reports
 * the chosen name through ViewNameChanging. RefreshChBox rebuilds the list and tries to restore a
 * selection: first the requested view, then the one selected before the rebuild. While the list is
 * being rebuilt, _onRefresh stops the SelectedIndexChanged handler from raising the event. Select
 * raises the event itself whenever it finds a match, so a refresh still reports the view it
 * selects.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Alrelin.AutoClient;

namespace Alrelin.AutoClient.Controls
{
	public class RealtimeViewsControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ComboBox comboBox;

		private Domination.IViewManager3 _viewManager;

		private System.Windows.Forms.Label label1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public event ViewNameHandler ViewNameChanging;

		/// <summary>
		/// True while RefreshChBox repopulates the list, so that clearing and refilling the items
		/// does not raise ViewNameChanging.
		/// </summary>
		private bool _onRefresh;

		public RealtimeViewsControl(Domination.IViewManager3 viewManager)
		{
			InitializeComponent();
			Dock = DockStyle.Fill;
			_viewManager = viewManager;

			// Called with null here, so the list starts unselected because the combo box text is
			// still empty.
			RefreshChBox(null);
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.comboBox = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// comboBox
			// 
			this.comboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox.Location = new System.Drawing.Point(24, 56);
			this.comboBox.Name = "comboBox";
			this.comboBox.Size = new System.Drawing.Size(161, 21);
			this.comboBox.TabIndex = 0;
			this.comboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(16, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(176, 40);
			this.label1.TabIndex = 1;
			this.label1.Text = "Выберите один из доступных видов реального времени для просмотра";
			// 
			// RealtimeViewsControl
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBox);
			this.Name = "RealtimeViewsControl";
			this.Size = new System.Drawing.Size(208, 88);
			this.ResumeLayout(false);

		}
		#endregion

		public void RefreshChBox(string view)
		{
			_onRefresh = true;
			// Read before Items.Clear, which wipes the current selection text.
			string selected = comboBox.Text;
			
			comboBox.Items.Clear();

			string[] names;
			Domination.ViewType[] vTypes;
			try
			{
				vTypes = _viewManager.ViewsDescription;
			}
			catch
			{
				// If the view manager throws, the list stays empty.
				return;
			}

			ArrayList al = new ArrayList();
			foreach (Domination.ViewType vt in vTypes)
			{
				if ( vt.RealTime )
				{
					al.Add( vt.Name);
				}
			}
			names = (string[])al.ToArray(typeof(string));

			if ( names != null )
			{
				comboBox.Items.AddRange( names );
				if ( !String.IsNullOrEmpty(view) )
				{
					// Example: if the requested view "B" is not in the list but the previously
					// selected "A" is, the list falls back to "A".
					Select( view );
					if ( comboBox.SelectedIndex == -1 )
					{
						// Clearing the flag lets the SelectedIndexChanged handler raise the event
						// for the restored view as well.
						_onRefresh = false;
						Select( selected );
						_onRefresh = true;
					}
				}
				else
				{
					Select( selected );
				}
			}
			else
			{
				comboBox.SelectedIndex = -1;
			}
			_onRefresh = false;
		}

		private void comboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Skips empty text and any changes made during a refresh.
			if(comboBox.Text != "" && !_onRefresh ) 
			{
				if(ViewNameChanging != null)
				{
					ViewNameChanging( comboBox.Text );
				}
			}
		}

		

		/// <summary>
		/// FindStringExact returns -1 when no item matches exactly, and setting SelectedIndex to -1
		/// clears the selection. The event is raised only when a match is found.
		/// </summary>
		public void Select(string viewName)
		{
			int index = comboBox.FindStringExact( viewName );
			comboBox.SelectedIndex = index;

			if (index != -1 )
			{
				if ( ViewNameChanging != null )
				{
					ViewNameChanging( comboBox.Text );
				}
			}
		}

		#region Nested Types
		public delegate void ViewNameHandler( string viewName);
		#endregion
	}
}
