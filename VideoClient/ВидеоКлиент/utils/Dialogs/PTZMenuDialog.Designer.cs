using System;
using System.Collections;
using System.Windows.Forms;
using CommonControls;

namespace ВидеоКлиент.utils.Dialogs
{
	public class PTZMenuDialog : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Button button_Влево;
		private System.Windows.Forms.Button button_Вправо;
		private System.Windows.Forms.Button button_Вверх;
		private System.Windows.Forms.Button button_Вниз;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.Button button_X;
		private System.ComponentModel.IContainer components;

		private Imp.Видеовход камера;
		private System.Windows.Forms.Panel panel_Commands;
		private System.Windows.Forms.Design.IWindowsFormsEditorService edSvc;
		private ПанельКомманд панельКомманд;

		private PTZMenuDialog()
		{
			InitializeComponent();
		}

		public
		PTZMenuDialog( Imp.Видеовход камера, System.Windows.Forms.Design.IWindowsFormsEditorService edSvc )
			: this()
		{
			панельКомманд = new ПанельКомманд( panel_Commands );
			this.камера = камера;
			this.edSvc = edSvc;
			var ptz = камера.PTZ;
			if( ptz != null )
			{
				if( ptz.command_menu( PTZ.PTZProtocolMenuCommands.MENU_ON ) != null ) камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_ON );
				if( ptz.command_menu( PTZ.PTZProtocolMenuCommands.MENU_BEGIN ) != null ) камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_BEGIN );
			}
			добавитьКнопки( ptz );
		}
		private void
		добавитьКнопки( PTZ.IPTZ ptz )
		{
			if( ptz == null ) return;
			var cmds = new ArrayList();
			if( ptz.command_menu( PTZ.PTZProtocolMenuCommands.MENU_ENTER ) != null ) cmds.Add( createButton( PTZ.PTZProtocolMenuCommands.MENU_ENTER, "SET" ) );
			if( ptz.command_menu( PTZ.PTZProtocolMenuCommands.MENU_ESC ) != null ) cmds.Add( createButton( PTZ.PTZProtocolMenuCommands.MENU_ESC, "RET" ) );
			if( ptz.command_menu( PTZ.PTZProtocolMenuCommands.MENU_SUB2 ) != null ) cmds.Add( createButton( PTZ.PTZProtocolMenuCommands.MENU_SUB2, "SUB2" ) );
			if( ptz.command_menu( PTZ.PTZProtocolMenuCommands.MENU_ON_OFF ) != null ) cmds.Add( createButton( PTZ.PTZProtocolMenuCommands.MENU_ON_OFF, "MENU ON/OFF" ) );
			if( ptz.command_menu( PTZ.PTZProtocolMenuCommands.MENU_ON ) != null ) cmds.Add( createButton( PTZ.PTZProtocolMenuCommands.MENU_ON, "MENU ON" ) );
			if( ptz.command_menu( PTZ.PTZProtocolMenuCommands.MENU_OFF ) != null ) cmds.Add( createButton( PTZ.PTZProtocolMenuCommands.MENU_OFF, "ESC" ) );

			if( ptz.command_menu( PTZ.PTZProtocolMenuCommands.MENU_SELECT ) != null ) cmds.Add( createButton( PTZ.PTZProtocolMenuCommands.MENU_SELECT, "SELECT" ) );
			if( ptz.command_menu( PTZ.PTZProtocolMenuCommands.MENU_CONFIRM ) != null ) cmds.Add( createButton( PTZ.PTZProtocolMenuCommands.MENU_CONFIRM, "CONFIRM" ) );

			панельКомманд.Показать( (Control[])cmds.ToArray( typeof( Control ) ) );
		}
		private System.Windows.Forms.Button createButton( PTZ.PTZProtocolMenuCommands cmd, string title )
		{
			var res = new System.Windows.Forms.Button
				{
					Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204 ),
					Text = title,
				};
			res.Click += button_menuCommand_Click;
			res.Tag = cmd;
			return res;
		}
		private void
		button_menuCommand_Click( object sender, EventArgs e )
		{
			камера.command_menu( (PTZ.PTZProtocolMenuCommands)( (Button)sender ).Tag );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				var ptz = камера.PTZ;
				if( ptz != null )
				{
					if( ptz.command_menu( PTZ.PTZProtocolMenuCommands.MENU_END ) != null ) камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_END );
					if( ptz.command_menu( PTZ.PTZProtocolMenuCommands.MENU_OFF ) != null ) камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_OFF );
				}
				if( components != null )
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( PTZMenuDialog ) );
			this.button_Влево = new System.Windows.Forms.Button();
			this.imageList = new System.Windows.Forms.ImageList( this.components );
			this.button_Вправо = new System.Windows.Forms.Button();
			this.button_Вверх = new System.Windows.Forms.Button();
			this.button_Вниз = new System.Windows.Forms.Button();
			this.button_X = new System.Windows.Forms.Button();
			this.panel_Commands = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// button_Влево
			// 
			this.button_Влево.ImageIndex = 3;
			this.button_Влево.ImageList = this.imageList;
			this.button_Влево.Location = new System.Drawing.Point( 31, 24 );
			this.button_Влево.Name = "button_Влево";
			this.button_Влево.Size = new System.Drawing.Size( 27, 27 );
			this.button_Влево.TabIndex = 0;
			this.button_Влево.Click += new System.EventHandler( this.button_Влево_Click );
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size( 24, 24 );
			this.imageList.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "imageList.ImageStream" ) ) );
			this.imageList.TransparentColor = System.Drawing.Color.Empty;
			// 
			// button_Вправо
			// 
			this.button_Вправо.ImageIndex = 2;
			this.button_Вправо.ImageList = this.imageList;
			this.button_Вправо.Location = new System.Drawing.Point( 103, 24 );
			this.button_Вправо.Name = "button_Вправо";
			this.button_Вправо.Size = new System.Drawing.Size( 27, 27 );
			this.button_Вправо.TabIndex = 1;
			this.button_Вправо.Click += new System.EventHandler( this.button_Вправо_Click );
			// 
			// button_Вверх
			// 
			this.button_Вверх.ImageIndex = 0;
			this.button_Вверх.ImageList = this.imageList;
			this.button_Вверх.Location = new System.Drawing.Point( 68, 8 );
			this.button_Вверх.Name = "button_Вверх";
			this.button_Вверх.Size = new System.Drawing.Size( 27, 27 );
			this.button_Вверх.TabIndex = 2;
			this.button_Вверх.Click += new System.EventHandler( this.button_Вверх_Click );
			// 
			// button_Вниз
			// 
			this.button_Вниз.ImageIndex = 1;
			this.button_Вниз.ImageList = this.imageList;
			this.button_Вниз.Location = new System.Drawing.Point( 68, 40 );
			this.button_Вниз.Name = "button_Вниз";
			this.button_Вниз.Size = new System.Drawing.Size( 27, 27 );
			this.button_Вниз.TabIndex = 3;
			this.button_Вниз.Click += new System.EventHandler( this.button_Вниз_Click );
			// 
			// button_X
			// 
			this.button_X.Image = ( (System.Drawing.Image)( resources.GetObject( "button_X.Image" ) ) );
			this.button_X.Location = new System.Drawing.Point( 140, 0 );
			this.button_X.Name = "button_X";
			this.button_X.Size = new System.Drawing.Size( 19, 19 );
			this.button_X.TabIndex = 7;
			this.button_X.Click += new System.EventHandler( this.button_X_Click );
			// 
			// panel_Commands
			// 
			this.panel_Commands.Anchor = ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
						| System.Windows.Forms.AnchorStyles.Left )
						| System.Windows.Forms.AnchorStyles.Right ) );
			this.panel_Commands.Location = new System.Drawing.Point( 8, 72 );
			this.panel_Commands.Name = "panel_Commands";
			this.panel_Commands.Size = new System.Drawing.Size( 144, 24 );
			this.panel_Commands.TabIndex = 9;
			// 
			// PTZMenuDialog
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add( this.panel_Commands );
			this.Controls.Add( this.button_X );
			this.Controls.Add( this.button_Вниз );
			this.Controls.Add( this.button_Вверх );
			this.Controls.Add( this.button_Вправо );
			this.Controls.Add( this.button_Влево );
			this.Name = "PTZMenuDialog";
			this.Size = new System.Drawing.Size( 160, 104 );
			this.ResumeLayout( false );
		}
		#endregion

		private void button_X_Click( object sender, EventArgs e )
		{
			edSvc.CloseDropDown();
		}

		#region PTZ
		private void button_Вверх_Click( object sender, EventArgs e )
		{
			камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_UP );
		}
		private void button_Вниз_Click( object sender, EventArgs e )
		{
			камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_DOWN );
		}
		private void button_Влево_Click( object sender, EventArgs e )
		{
			камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_LEFT );
		}
		private void button_Вправо_Click( object sender, EventArgs e )
		{
			камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_RIGHT );
		}
		private void
		button_Set_Click( object sender, EventArgs e )
		{
			камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_ENTER );
		}

		private void
		button_Ret_Click( object sender, EventArgs e )
		{
			камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_ESC );
		}

		private void
		button_Sub2_Click( object sender, EventArgs e )
		{
			камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_SUB2 );
		}
		private void
		button_menuOnOff_Click( object sender, EventArgs e )
		{
			камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_ON_OFF );
		}

		private void
		button_menuOn_Click( object sender, EventArgs e )
		{
			камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_ON );
		}
		private void
		button_menuEsc_Click( object sender, EventArgs e )
		{
			камера.command_menu( PTZ.PTZProtocolMenuCommands.MENU_OFF );
		}

		#endregion
	}
}
