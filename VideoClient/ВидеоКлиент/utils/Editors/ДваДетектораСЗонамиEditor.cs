/*
 * Drop-down editor that picks the current zone, one of eight, for one or several objects with
 * zones and writes the choice back to all of them. Each instance is turned into a zone object
 * either directly or through the detectors of a time-zone mode, and any instance that yields
 * nothing aborts the edit. The list shows a zone's name where all objects share it, otherwise a
 * numbered default.
 */
using ВидеоКлиент.Imp;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Collections;

namespace ВидеоКлиент.utils.Editors
{
	public class ДваДетектораСЗонамиEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var объекты = new ArrayList();
			int прежняяЗона = -1;

			if( context.Instance is System.Array) 
			{
				foreach( object instance in (System.Array)context.Instance)
				{
					var об = извлечьОбъектСЗонами( instance);
					if( об == null) return value;
					объекты.Add( об);
					// The first object's zone becomes the reference, and later objects with a
					// different zone are set to it, so all selected objects agree before the list
					// opens.
					if( прежняяЗона < 0)
						прежняяЗона = об.ТекущаяЗона;
					else if( об.ТекущаяЗона != прежняяЗона)
						об.ТекущаяЗона = прежняяЗона;
				}
			}
			else
			{
				var об = извлечьОбъектСЗонами( context.Instance);
				if( об == null) return value;
				объекты.Add( об);
				прежняяЗона = об.ТекущаяЗона;
			}

			
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService( typeof( IWindowsFormsEditorService));
			if( edSvc != null)
			{
				var lb = new ListBox();
				// The list has eight entries, so the selected index, 0 to 7, is what gets written
				// back as the zone.
				for( int i = 0; i < 8; ++i)
					lb.Items.Add( найтиОбщеееНазвание( объекты, i));
				lb.SelectedIndex = прежняяЗона;
				lb.Tag = edSvc;
				lb.SelectedIndexChanged += new EventHandler(listBox_SelectedIndexChanged);
				edSvc.DropDownControl( lb);
				// Runs after the drop-down closes and gives every object the selected index.
				foreach( IОбъектСЗонами об in объекты)
					об.ТекущаяЗона = lb.SelectedIndex;
			}
			return value;
		}

		/// <summary>
		/// Closing on a selection change means a single click confirms the choice.
		/// </summary>
		private void listBox_SelectedIndexChanged( object sender, EventArgs e)
		{
			((IWindowsFormsEditorService)((ListBox)sender).Tag).CloseDropDown();
		}

        public static IОбъектСЗонами извлечьОбъектСЗонами(object obj)
        {
            if (obj is IОбъектСЗонами)
                return (IОбъектСЗонами)obj;
            if (obj is ВидеоКлиент.Imp.РежимРаботыВоВременнойЗонеСЗоннымиДетекторами)
                return (ДваДетектораСЗонами)(object)((РежимРаботыВоВременнойЗонеСЗоннымиДетекторами)obj).Детекторы;
            return null;
        }

		/// <summary>
		/// Returns the name at this index when all objects share it, otherwise "Зона N" with N
		/// one-based, so index 2 gives "Зона 3".
		/// </summary>
		private static string найтиОбщеееНазвание( ICollection instances, int index)
		{
			string value = null;
			foreach( IОбъектСЗонами ob in instances)
				if( value == null) 
					value = ob.НазванияЗон[index]; 
				else if( value != ob.НазванияЗон[index])
					value = string.Empty;

			if( value != string.Empty) return value;
			return "Зона " + (index + 1);
		}

	}
}
