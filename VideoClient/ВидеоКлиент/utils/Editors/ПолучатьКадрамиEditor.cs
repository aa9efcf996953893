/*
 * A drop-down editor that picks between two ПолучатьКартинкуEnum values from a two-item list. The
 * current value preselects index 0 for Кадрами or index 1 for Полями. A selection closes the
 * drop-down through the editor service stored in the list's Tag, and the chosen index maps back to
 * the enum.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors
{
	public class ПолучатьКадрамиEditor : System.Drawing.Design.UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// A null value is treated as Кадрами.
			if (value == null)
				value = ПолучатьКартинкуEnum.Кадрами;
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc != null)
			{
				ListBox listBox = new ListBox();
				listBox.Items.AddRange(new object[] { "768x576", "768x288" });
				// The height fits at most 8 items plus 4 pixels; with two items it is
				// 2*ItemHeight+4.
				listBox.Size = new Size(60, listBox.ItemHeight * Math.Min(listBox.Items.Count, 8) + 4);
				
				if (((ПолучатьКартинкуEnum)value) == ПолучатьКартинкуEnum.Кадрами)
					listBox.SelectedIndex = 0;
				else if (((ПолучатьКартинкуEnum)value) == ПолучатьКартинкуEnum.Полями)
					listBox.SelectedIndex = 1;
				// The Tag carries the editor service, so the shared handler can close the
				// drop-down without an instance field.
				listBox.Tag = edSvc;
				listBox.SelectedIndexChanged += new EventHandler(listBox_SelectedIndexChanged);
				edSvc.DropDownControl(listBox);
				
				// If no index is selected when the drop-down closes, the original value is
				// returned.
				if (listBox.SelectedIndex < 0)
					return value;
				return listBox.SelectedIndex == 0 ? ПолучатьКартинкуEnum.Кадрами : ПолучатьКартинкуEnum.Полями;
			}
			return value;
		}
		
		void listBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			((IWindowsFormsEditorService)((Control)sender).Tag).CloseDropDown();
		}
	}
}
