/*
 * A modal editor for camera image settings that opens a histogram dialog in the side panel. The
 * base class gathers the settings from every video input in a multiple selection, or takes the
 * single edited value. Each subclass supplies only the dialog type: one for camera settings and
 * one for decoder settings. The property value itself is returned unchanged.
 */
namespace ВидеоКлиент.utils.Editors
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using CommonControls.Dialogs;
	using ВидеоКлиент.utils.Dialogs;
	using ВидеоКлиент.Imp;
	using utils;
	using IДиалог = CommonControls.Dialogs.IДиалог;

	public abstract class НастройкиИзображенияEditorBase : UITypeEditor
	{
		protected abstract ДиалогСГистограммой new_Диалог( НастройкаИзображенияКамеры[] настройки );

		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context )
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
		{
			IДиалогManager serv = (IДиалогManager)provider.GetService( typeof( IДиалогManager ) );
			if ( serv == null )
				return null;

			НастройкаИзображенияКамеры[] param = null;
			// A multiple selection arrives as a collection. The array is sized to the whole
			// selection, and j counts the slots actually filled from video inputs.
			if ( context.Instance is System.Collections.ICollection )
			{
				param = new НастройкаИзображенияКамеры[((System.Collections.ICollection)context.Instance).Count];
				int j = 0;
				foreach ( object o in (System.Collections.ICollection)context.Instance )
				{
					if ( o is Видеовход )
					{
						param[j++] = ((Видеовход)o).НастройкиИзображения;
					}
				}
				// Returns null when the selection holds no video input.
				if ( j == 0 ) return null;
			}
			else
			{
				if ( value == null ) return value;
				param = new НастройкаИзображенияКамеры[] { (НастройкаИзображенияКамеры)value };
			}

			ДиалогСГистограммой диалогRGB = new_Диалог( param );

			// The callback closes the side dialog. EditValue does not wait for the dialog to
			// finish.
			serv.показатьДиалогСбоку( диалогRGB, ( IДиалог sender, IДиалогManager m ) => m.закрытьДиалогСбоку() );
			return value;
		}
	}
	public class НастройкиИзображенияEditor : НастройкиИзображенияEditorBase
	{
		protected override ДиалогСГистограммой new_Диалог( НастройкаИзображенияКамеры[] настройки )
		{
			return new НастройкиКамерыДиалог( настройки );
		}
	}
	public class НастройкиДекодераEditor : НастройкиИзображенияEditorBase
	{
		protected override ДиалогСГистограммой new_Диалог( НастройкаИзображенияКамеры[] настройки )
		{
			return new НастройкиДекодераДиалог( настройки );
		}
	}
}
