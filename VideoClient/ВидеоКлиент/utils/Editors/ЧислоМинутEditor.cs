/*
 * Picks a duration of 0 to 60 whole minutes with a track bar drop-down and returns it as a
 * TimeSpan; zero is labelled as off.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using ВидеоКлиент.utils.Dialogs;

namespace ВидеоКлиент.utils.Editors {
	public class ЧислоМинутEditor : UITypeEditor
	{
		/// <summary>
		/// Shared with control_ValueChanged, which relabels the zero position while the drop-down
		/// is open.
		/// </summary>
		myTrackBar control;
		
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			TimeSpan timeSpan = TimeSpan.Zero;
			if(value is TimeSpan)
			   timeSpan = (TimeSpan)value;
			
			var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if(service != null) {
				control = new myTrackBar();
				control.min = 0;
				control.max = 60;
				control.TrackBar.SetRange(0,60);
				control.TrackBar.TickFrequency = 2;
				control.приписка = " мин.";
				control.ValueChanged += control_ValueChanged;
				// TotalMinutes is truncated to an int, so 2.7 minutes starts the bar at 2. A value
				// that is not a TimeSpan starts at 0.
				control.Value = (int)timeSpan.TotalMinutes;
				if(control.Value == 0)
					control.Text = "Выкл.";
				service.DropDownControl(control);
				control.ValueChanged -= control_ValueChanged;
				// Picking 15 returns a 15-minute TimeSpan. Without the service, the value comes
				// back untouched.
				return TimeSpan.FromMinutes(control.Value);
			}	 
			return value;
		}
		
		void control_ValueChanged(object sender, EventArgs e)
		{
			if(control.Value == 0)
				control.Text = "Выкл.";
		}
	}
}
