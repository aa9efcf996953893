/*
 * Drop-down editor for a compression level with a "Не изменять" entry placed before -4..4, the top
 * two levels shown in red. Choosing an entry closes the list at once. Numbers parse back to an
 * int, and the extra entry returns -5.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ВидеоКлиент.utils.Editors
{
	public class КомпрессияPROEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if( value == null)
				value = 0;
			// Null is treated as 0, and the value is cast straight to int.
			int val = (int)value;

			var edSvc = (IWindowsFormsEditorService)provider.GetService( typeof( IWindowsFormsEditorService));
			if( edSvc != null)
			{
				var lb = new GListBox();
				lb.Items.AddRange( new object[] {new GListBoxItem( "Не изменять"), 
                    new GListBoxItem("-4"), 
                    new GListBoxItem("-3"), 
                    new GListBoxItem("-2"),
                    new GListBoxItem("-1"),
                    new GListBoxItem("0"),
                    new GListBoxItem("1"),
                    new GListBoxItem("2"),
                    new GListBoxItem("3", System.Drawing.Color.Red),
                    new GListBoxItem("4", System.Drawing.Color.Red)});
				// The offset of 5 skips past the extra first entry, so -5 selects it and 0 selects
				// index 5.
				lb.SelectedItem = lb.Items[val + 5];
				lb.Tag = edSvc;
				lb.SelectedIndexChanged += new EventHandler( listBox_SelectedIndexChanged);
				edSvc.DropDownControl( lb);
                if (lb.SelectedItem != null)
                    return lb.SelectedItem.ToString() == "Не изменять" ? -5 : int.Parse(lb.SelectedItem.ToString());
			}
			return value;
		}

		private void listBox_SelectedIndexChanged( object sender, EventArgs e)
		{
			((IWindowsFormsEditorService)((Control)sender).Tag).CloseDropDown();
		}
	}
}
