/*
 * Drop-down editor for a compression level from -4 to 4, shown as a list whose two highest entries
 * are red. The current value may be short, int or long and is read as an integer; any other type
 * is returned unchanged, and null counts as 0. Picking an entry closes the list, and the chosen
 * text is parsed back to an int. No edit button appears when the converter says the value must not
 * change.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.utils.Editors
{
	public class КомпрессияEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context)
		{
			if( КомпрессияConverter.ситуацияНеИзменять( context)) 
				return UITypeEditorEditStyle.None;
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if( value == null)
				value = 0;
			int val = 0;
			if( value.GetType() == typeof( short))
				val = (short)value;
			else if( value.GetType() == typeof( int))
				val = (int)value;
			else if( value.GetType() == typeof( long))
				val = (int)(long)value;
			else return value;

			var edSvc = (IWindowsFormsEditorService)provider.GetService( typeof( IWindowsFormsEditorService));
			if( edSvc != null)
			{
				var lb = new GListBox();
				lb.Items.AddRange( new object[] {
                    new GListBoxItem("-4"), 
                    new GListBoxItem("-3"), 
                    new GListBoxItem("-2"),
                    new GListBoxItem("-1"),
                    new GListBoxItem("0"),
                    new GListBoxItem("1"),
                    new GListBoxItem("2"),
                    new GListBoxItem("3", System.Drawing.Color.Red),
                    new GListBoxItem("4", System.Drawing.Color.Red)});
				// Adding 4 maps -4..4 onto indices 0..8, so -2 selects index 2.
				lb.SelectedItem = lb.Items[val + 4];
				lb.Tag = edSvc;
				lb.SelectedIndexChanged += new EventHandler( listBox_SelectedIndexChanged);
				edSvc.DropDownControl( lb);
                // If nothing is selected, the original value is returned.
                if (lb.SelectedItem != null)
                    return int.Parse(lb.SelectedItem.ToString());
			}
			return value;
		}

		private void listBox_SelectedIndexChanged( object sender, EventArgs e)
		{
			((IWindowsFormsEditorService)((Control)sender).Tag).CloseDropDown();
		}
	}
}
