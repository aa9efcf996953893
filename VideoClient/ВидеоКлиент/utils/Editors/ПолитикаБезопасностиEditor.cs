/*
 * Property-grid editors for three properties: a server's security policy, which opens a modal
 * dialog; a caption position, picked in a five-cell quadrant drop-down; and a plain enum
 * converter. The policy editor gets shared system objects from the service provider and binds a
 * dialog to the server. It shows the dialog through the dialog manager with a continuation that
 * later closes and unbinds it. The position editor presets the grid from the current enum value,
 * blocks in DropDownControl until a selection closes it, and then maps the chosen index back to
 * the enum.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors
{
	public class ПолитикаБезопасностиEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// Holds the system objects fetched by the most recent EditValue call on this editor
		/// instance.
		/// </summary>
		СистемныеОбъекты системныеОбъекты;
	    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	    {
	    	var сервер = context.Instance as Сервер;
	    	// Leaves the value unchanged when the edited instance is not a server or its version
	    	// does not support a security policy.
	    	if(сервер == null || !сервер.Версия.ПоддерживаемПолитикуБезопасности)
	    		return value;
			системныеОбъекты = (СистемныеОбъекты)provider.GetService(typeof(СистемныеОбъекты)); 
			// Without a dialog manager there is nothing to show the dialog in, so the value is
			// returned untouched.
			if(системныеОбъекты.диалогManager == null)
				return value;
			
			var dlg = new Dialogs.ПолитикаБезопасностиСервераДиалог(системныеОбъекты.диалогManager, системныеОбъекты.ObjectsInspector, системныеОбъекты.ObjectsInspector.ПоказатьЭлементВДереве);
			// The dialog is bound to the server before it is shown; the continuation undoes this
			// binding.
			dlg.привязатьсяКСерверу(сервер);
			системныеОбъекты.диалогManager.показатьДиалог(dlg, продолжение);
			// The base UITypeEditor.EditValue returns the value unchanged, so the dialog's changes
			// are not passed back through this return value.
			return base.EditValue(context, provider, value);
	    }
		/// <summary>
		/// Continuation handed to the dialog manager. It closes the dialog first and then unbinds
		/// it, and its cast expects sender to be the dialog created in EditValue.
		/// </summary>
		void продолжение(CommonControls.Dialogs.IДиалог sender,  CommonControls.Dialogs.IДиалогManager m)
		{
			m.закрытьДиалог();
			((Dialogs.ПолитикаБезопасностиСервераДиалог)sender).отвязатьсяОтСервера();
		}
	}
	
	public class ПоложениеТитровEditor : System.Drawing.Design.UITypeEditor
	{
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;  
		}
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

			// With no editor service no drop-down can be shown, so the base result, the unchanged
			// value, is returned.
			if (edSvc == null)
				return base.EditValue(context, provider, value);  
			
			// A null value is treated as Center, which then preselects cell 4.
			Domination.VideoOutput.ПоложениеТитровType positioning = (value != null ? (Domination.VideoOutput.ПоложениеТитровType)value :
			                                                           Domination.VideoOutput.ПоложениеТитровType.Center);
			
			ВыборКвадранта сетка = new ВыборКвадранта();
			// Selecting a cell closes the drop-down, and that ends the blocking DropDownControl
			// call below.
			сетка.ВыбранныйКвадрантИзменён += new СлушательВыбора(edSvc).СделанВыбор;
			
			// Corners map to indices 0 to 3 and Center maps to 4; any other enum value preselects
			// index 1.
			switch(positioning)
			{
				case Domination.VideoOutput.ПоложениеТитровType.TopLeft: сетка.ВыбранныйКвадрант = 0; break;
				case Domination.VideoOutput.ПоложениеТитровType.TopRight: сетка.ВыбранныйКвадрант = 1; break;
				case Domination.VideoOutput.ПоложениеТитровType.BottomLeft: сетка.ВыбранныйКвадрант = 2; break;
				case Domination.VideoOutput.ПоложениеТитровType.BottomRight: сетка.ВыбранныйКвадрант = 3; break;
				case Domination.VideoOutput.ПоложениеТитровType.Center: сетка.ВыбранныйКвадрант = 4; break;
				default: сетка.ВыбранныйКвадрант = 1; break;
			}
			
			edSvc.DropDownControl(сетка);
			// Reverse mapping: an index outside 0 to 4 gives TopRight, which matches the forward
			// default. If the user closes the drop-down without picking, the preset index is read
			// back, so a known value comes back unchanged.
			switch(сетка.ВыбранныйКвадрант)
			{
				case 0: positioning = Domination.VideoOutput.ПоложениеТитровType.TopLeft; break;
				case 1: positioning = Domination.VideoOutput.ПоложениеТитровType.TopRight; break;
				case 2: positioning = Domination.VideoOutput.ПоложениеТитровType.BottomLeft; break;
				case 3: positioning = Domination.VideoOutput.ПоложениеТитровType.BottomRight; break;
				case 4: positioning = Domination.VideoOutput.ПоложениеТитровType.Center; break;
				default: positioning = Domination.VideoOutput.ПоложениеТитровType.TopRight; break;
			}
			return positioning;
		}
		/// <summary>
		/// Keeps the editor service so that the selection event handler can close the drop-down.
		/// </summary>
		private class СлушательВыбора
		{
			IWindowsFormsEditorService edSvc;
			public СлушательВыбора(IWindowsFormsEditorService edSvc)
			{
				this.edSvc = edSvc;
			}
			
			public void СделанВыбор(object sender, EventArgs e)
			{
				edSvc.CloseDropDown();
			}
		}
	}
	
	/// <summary>
	/// Only passes the enum type to the base converter and adds nothing else.
	/// </summary>
	public class ПоложениеТитровConverter : MyMenu.myEnumConverter
	{
		public ПоложениеТитровConverter(Type enumType)
			:base(enumType)
		{
		}
	}
	
	
}
