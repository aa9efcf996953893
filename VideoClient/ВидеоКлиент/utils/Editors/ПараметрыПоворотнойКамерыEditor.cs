/*
 * A modal editor that opens the pan/tilt camera dialog in the side panel for one video input or an
 * array of them. It needs the editor service, the dialog manager and the log. Without the editor
 * service or a value it returns null. Without the dialog manager or the log it returns the value.
 */
namespace ВидеоКлиент.utils.Editors
{
	using System;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.ComponentModel;
	using CommonControls.Dialogs;
	using vi;
	using ВидеоКлиент.utils.Dialogs;
	using ВидеоКлиент.Imp;
	using IДиалог = CommonControls.Dialogs.IДиалог;

	#region DialogEditor
	public class ПараметрыПоворотнойКамерыEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context )
		{
			return UITypeEditorEditStyle.Modal;
		}
		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
		{
			IWindowsFormsEditorService editSrv = (IWindowsFormsEditorService)provider.GetService( typeof( IWindowsFormsEditorService ) );
			if ( editSrv == null || value == null )
				return null;
			IДиалогManager панель = (IДиалогManager)provider.GetService( typeof( IДиалогManager ) );
			ILogSystem logCross = (ILogSystem)provider.GetService( typeof( ILogSystem ) );
			if ( панель == null || logCross == null )
				return value;

			Видеовход[] rooms = null;
			// A multiple selection arrives as an array and is cast directly to Видеовход[]. Any
			// other instance is wrapped as a single video input.
			if ( context.Instance is Array )
			{
				rooms = (Видеовход[])context.Instance;
			}
			else
			{
				rooms = new Видеовход[] { (Видеовход)context.Instance };
			}

			ПараметрыПоворотнойКамерыДиалог диалог = new ПараметрыПоворотнойКамерыДиалог( rooms, logCross );
			диалог.Tag = панель;
			панель.показатьДиалогСбоку( диалог, ( IДиалог s, IДиалогManager m ) => m.закрытьДиалогСбоку() );
			// Returns null once the dialog has been shown, not the original value.
			return null;
		}
	}
	#endregion
}
