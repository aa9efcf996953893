using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using CommonControls.Dialogs;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Dialogs;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils.Editors
{
	/// <summary>
	/// Slider editor whose position is an index into a list of allowed values taken from the
	/// detector. Each move converts the index to a frame rate and writes that rate to every edited
	/// detector.
	/// </summary>
	public class SlowFPSEditorHik : PRODetectorEditor
	{
		/// <summary>
		/// Current rate of the last detector passed to setРежимРедактирования; it places the slider
		/// when the drop-down opens.
		/// </summary>
		protected int общаяSlowFPS;
		/// <summary>
		/// Starts at 11 and only grows, keeping the largest SlowFPSMax among the edited detectors.
		/// </summary>
		protected int slowFPSMax = 11;
		/// <summary>
		/// Allowed entries, which the converters treat as milliseconds. The list must be assigned
		/// in setРежимРедактирования before any index conversion or control setup runs.
		/// </summary>
		private int[] values;

		/// <summary>
		/// Divides by 40, the inverse of fps2ms, so 1000 gives 25. Integer division truncates, so
		/// 1010 also gives 25.
		/// </summary>
		private int index2fps(int index)
		{
			return values[index] / 40;
		}
		/// <summary>
		/// Rates below 14 count as off and map to index 0. Otherwise 40*fps is matched to the first
		/// entry not below it, falling back to the last index. For example, with entries {560,
		/// 1000, 2000}, fps 20 becomes 800 ms and gives index 1.
		/// </summary>
		private int fps2index(int fps)
		{
			if (fps<14)
				return 0;

			int ms=DetectorFPMSConvertor.fps2ms(fps);
			for (int i = 0; i < values.Length; i++)
				if (ms <= values[i])
					return i;
			
			return values.Length-1;
		}
		/// <summary>
		/// A derived rate below 14 is written as 0. Detectors that already hold the rate are
		/// skipped, so they get no setter call.
		/// </summary>
		protected override void сменаЗначения(object sender, EventArgs e)
		{
			int fps=index2fps(((global::System.Windows.Forms.TrackBar)sender).Value);
			if (fps<14)
				fps=0;
			
			foreach (ДваДетектораPRO детектор in детекторы)
				if (детектор.SlowFPS!=fps)
					детектор.SlowFPS = fps;
		}

		/// <summary>
		/// The slider spans every index of values. The display handler shows the index as seconds
		/// text instead of the raw position.
		/// </summary>
		protected override void настроитьКонтрол(global::System.Windows.Forms.Control контрол, int значение)
		{
			myTrackBar slk = (myTrackBar)контрол;
			slk.приписка = " сек";
			slk.TrackBar.SetRange(0, values.Length-1);
			slk.min = 0;
			slk.max = values.Length-1;
			slk.TrackBar.TickFrequency = 1;
            slk.GetDisplayValue += new ВидеоКлиент.utils.Dialogs.myTrackBar.GetDisplayValueHandler(control_GetDisplayValue);
			slk.Value=fps2index(общаяSlowFPS);
		}
		/// <summary>
		/// Converts index to rate to seconds. For 14: 14*40/1000 = 0.56, which rounds to 0.6 and is
		/// shown as "0.5 сек". Rates below 14 show the off text.
		/// </summary>
		private string control_GetDisplayValue(int value)
		{
			value=index2fps(value);
			if (value < 14)
				return "Выкл";
			
			double d = DetectorFPSecConvertor.fps2sec(value);
			if (d == 0.6)
				d = 0.5;
			return d.ToString()+" сек";
		}

		/// <summary>
		/// The value handed back after the drop-down closes follows the same below-14 rule as live
		/// changes.
		/// </summary>
		protected override object возвратЗначения(global::System.Windows.Forms.Control контрол)
		{
			int fps=index2fps(((myTrackBar)контрол).Value);
			if (fps<14)
				fps = 0;
			return fps;
		}

		/// <summary>
		/// Marks the detector as being edited and copies its rate, its maximum and its value list.
		/// With several detectors, the last call's rate and list win, while the maximum keeps the
		/// largest.
		/// </summary>
		protected override void setРежимРедактирования(ДваДетектораPRO детектор, bool режим)
		{
			детектор.режимРедактированияSlowFPS = режим;
			общаяSlowFPS=детектор.SlowFPS;
			slowFPSMax = Math.Max(slowFPSMax, детектор.SlowFPSMax);
			values = детектор.SlowFPSValues;
		}
	}
	/// <summary>
	/// Variant in which the list entry itself is the value written to detectors, with no division
	/// by 40. Entries are rendered through fps2ms for display.
	/// </summary>
	public class SlowFPSEditorDahua : PRODetectorEditor
	{
		protected int общаяSlowFPS;
		private int[] values;

		/// <summary>
		/// An index past the end is clamped to the last entry, so a slider beyond the list still
		/// reads a list value.
		/// </summary>
		private int index2value(int index)
		{
			index=Math.Min(values.Length-1, index);
			return values[index];
		}
		/// <summary>
		/// Returns the first entry at or above value. If there is none, it returns the last index,
		/// or 0 when the list is empty.
		/// </summary>
		private int value2index(int value)
		{
			for (int i = 0; i < values.Length; i++)
				if (value <= values[i])
					return i;
			return Math.Max(0,values.Length-1);
		}
		protected override void сменаЗначения(object sender, EventArgs e)
		{
			int fps=index2value(((global::System.Windows.Forms.TrackBar)sender).Value);
			foreach (ДваДетектораPRO детектор in детекторы)
				if (детектор.SlowFPS!=fps)
					детектор.SlowFPS = fps;
		}

		/// <summary>
		/// After placing the slider, it calls сменаЗначения directly, so the snapped value is
		/// written to all detectors as soon as the control opens. For example, a stored 7 with list
		/// {5, 10} shows index 1 and writes 10.
		/// </summary>
		protected override void настроитьКонтрол(global::System.Windows.Forms.Control контрол, int значение)
		{
			myTrackBar slk = (myTrackBar)контрол;
			slk.приписка = " мс";
			slk.TrackBar.SetRange(0, values.Length-1);
			slk.min = 0;
			slk.max = values.Length-1;
			slk.TrackBar.TickFrequency = 1;
			slk.GetDisplayValue += new myTrackBar.GetDisplayValueHandler(control_GetDisplayValue);
			slk.Value = value2index(общаяSlowFPS);
			// The TrackBar is passed as sender because сменаЗначения casts its sender to TrackBar.
			сменаЗначения(slk.TrackBar, EventArgs.Empty);
		}
		/// <summary>
		/// 0 shows as off; any other entry is shown as 40 times its value in ms, so 5 gives "200
		/// мс".
		/// </summary>
		private string control_GetDisplayValue(int value)
		{
			value=index2value(value);
			if (value == 0)
				return "Выкл";
			return DetectorFPMSConvertor.fps2ms(value).ToString()+" мс";
		}

		protected override object возвратЗначения(global::System.Windows.Forms.Control контрол)
		{
			int i=((myTrackBar)контрол).Value;
			return index2value(i);
		}

		/// <summary>
		/// Same as the other variant without the maximum tracking; the last detector's rate and
		/// list are the ones used.
		/// </summary>
		protected override void setРежимРедактирования(ДваДетектораPRO детектор, bool режим)
		{
			детектор.режимРедактированияSlowFPS = режим;
			общаяSlowFPS=детектор.SlowFPS;
			values = детектор.SlowFPSValues;
		}
	}

	/// <summary>
	/// Display converter for frame counts. Refusing string as a source keeps typed text from being
	/// parsed back. It renders 0 as off and other values as milliseconds.
	/// </summary>
	public class DetectorFPMSConvertor : Int32Converter
	{
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return false;
			
			return base.CanConvertFrom(context, sourceType);
		}
		// Overrides the ConvertTo method of TypeConverter.
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value!=null)
			{
				// The value is unboxed as int, so any other boxed type throws here.
				int i=(int)value;
				if(i==0)
					return "Выкл";
				return DetectorFPMSConvertor.fps2ms(i).ToString()+" мс";
			}
			else
				return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// One unit is 40 ms, so 25 gives 1000.
		/// </summary>
		public static int fps2ms(int value)
		{
			return 40*value;
		}
	}
	/// <summary>
	/// Same display-only converter as above, but renders seconds, using the same 0.6-to-0.5
	/// substitution as the Hik editor's display.
	/// </summary>
	public class DetectorFPSecConvertor : Int32Converter
	{
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return false;
			
			return base.CanConvertFrom(context, sourceType);
		}
		// Overrides the ConvertTo method of TypeConverter.
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value!=null)
			{
				int i=(int)value;
				if(i==0)
					return "Выкл";
				double d = DetectorFPSecConvertor.fps2sec(i);
				if (d == 0.6)
					d = 0.5;
				return d.ToString()+" сек";
			}
			else
				return base.ConvertTo(context, culture, value, destinationType);
		}
		
		/// <summary>
		/// The integer product is computed first, then divided by 1000.0 and rounded to one
		/// decimal. 14 gives 560, then 0.56, then 0.6; 25 gives 1.0.
		/// </summary>
		public static double fps2sec(int value)
		{
			return Math.Round(value*40/1000.0, 1);
		}
	}
	/// <summary>
	/// Modal editor that opens a side dialog for one server or all selected servers; EditValue
	/// returns the incoming value unchanged.
	/// </summary>
	public class ProxyEditor : System.Drawing.Design.UITypeEditor
	{

		// Indicates whether the UITypeEditor provides a form-based (modal) dialog,
		// drop down dialog, or no UI outside of the properties window.
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}

		// Displays the UI for editing the property value.
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without an editor service, a dialog manager and a logger from the provider, nothing
			// opens and the value comes back as is.
			if ((IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) == null)
				return value;
			
			IДиалогManager диалогManager= (IДиалогManager)provider.GetService(typeof(IДиалогManager));
			ILogSystem логгер = (ILogSystem)provider.GetService(typeof(ILogSystem));
		
			if (диалогManager==null || логгер==null)
				return value;
			
			Сервер[] серверы=null;
			// A multi-selection arrives as an array and is cast to Сервер[]. A single instance is
			// wrapped in a one-element array, so the dialog always receives an array.
			if(context.Instance is Array) серверы = (Сервер[])context.Instance;
			else серверы = new Сервер[]{(Сервер)context.Instance};
			
			ProxyDialog pd = new ProxyDialog(серверы, логгер, диалогManager);
			
			pd.Tag = диалогManager;
			// The callback given to the manager calls закрытьДиалогСбоку on its second argument.
			диалогManager.показатьДиалогСбоку(pd, (s, m)=> m.закрытьДиалогСбоку());
			
			return value;
		}
	}
	/// <summary>
	/// Drop-down menu editor for a single video input.
	/// </summary>
	public class PTZMenuEditor : System.Drawing.Design.UITypeEditor
	{
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
		}
		
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			
			// On a multi-selection it logs an error event instead of opening the menu and returns
			// null. With no logger it returns null without logging.
			if (context.Instance is System.Array) {
				ILogSystem логгер = (ILogSystem)provider.GetService(typeof(ILogSystem));
				if (логгер==null)
					return null;
				String message="Вы не можете вызвать меню сразу для нескольких камер.";
				логгер.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.Ошибка, (МаркерИсточника)null, (List<NamedAction>)null));
				return null;
			}

			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			// A missing editor service or a null value also returns null without showing the menu.
			if (edSvc==null || value==null)
				return null;
			
            // DropDownControl blocks until the drop-down closes; the dialog is disposed right
            // after, and the original value is returned.
            PTZMenuDialog content = new PTZMenuDialog((Видеовход)context.Instance, edSvc);
			edSvc.DropDownControl(content);
			content.Dispose();
            return value;
		}
	}
	/// <summary>
	/// Interval editor stepping in units of ШАГ milliseconds.
	/// </summary>
	public class PTZTimeIntervalEditor : System.Drawing.Design.UITypeEditor
	{
		private const int ШАГ = 100;
		
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
		}
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc==null)
				return value;
			
			myTrackBar trB = new myTrackBar();
			// Positions 1 to 50 correspond to 100 to 5000 ms.
			trB.SetRange(1, 50);
			trB.GetDisplayValue+=delegate(int _value) { return (ШАГ*_value).ToString()+" ms"; };
			trB.TrackBar.TickFrequency = 5;
			// Integer division truncates, so 250 opens at position 2 and returns 200. A null value
			// starts at the minimum.
			trB.Value = value==null ? trB.min : (int)value/ШАГ;
			edSvc.DropDownControl(trB);
			return trB.Value*ШАГ;
		}
	}
	/// <summary>
	/// Template for slider drop-downs. EditValue runs a fixed sequence: convert the incoming value,
	/// prepare the instance, build the control, configure it, show it (blocking until closed),
	/// finish with the instance, and read the result. Subclasses override the individual steps.
	/// </summary>
	public abstract class RealTimeEditor : System.Drawing.Design.UITypeEditor {
		
		/// <summary>
		/// Kept in a field so overrides can reach the control after creation; it is replaced on
		/// each EditValue.
		/// </summary>
		protected System.Windows.Forms.Control control;
		
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
			
			return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			int _value = 0;
			// For a non-int value, приведениеТипа returns false without assigning, so _value stays
			// 0.
			приведениеТипа(value, ref _value);
			
			object instance = context.Instance;
			предварительныеДействияСОбъектом(instance);

			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc != null) {
				control = создатьКонтрол();
				
				настроитьКонтрол(control, _value);
				
				edSvc.DropDownControl(control);

				// Preparation already ran before the service check, but finishing runs only on
				// this path.
				завершающиеДействияСОбъектом(instance);
				
				return возвратЗначения(control);
			}
			return value;
		}
		
		#region protected virtual
		/// <summary>
		/// ValueChanged is wired to сменаЗначения, so overrides see every slider move while the
		/// drop-down is open.
		/// </summary>
		protected virtual System.Windows.Forms.Control создатьКонтрол() {
			myTrackBar trB = new myTrackBar();
			trB.ValueChanged += сменаЗначения;
			return trB;
		}
		
		/// <summary>
		/// Default range is -127 to 127 with ticks every 20.
		/// </summary>
		protected virtual void настроитьКонтрол(System.Windows.Forms.Control контрол, int значение) {
			myTrackBar зв = (myTrackBar)контрол;
			зв.TrackBar.SetRange(-127, 127);
			зв.TrackBar.TickFrequency = 20;
			зв.min = -127;
			зв.max = 127;
			зв.Value = значение;
		}
		
		protected virtual void предварительныеДействияСОбъектом(object obj) {
		}
		
		protected virtual void завершающиеДействияСОбъектом(object obj) {
		}
		
		protected virtual object возвратЗначения(System.Windows.Forms.Control контрол) {
			return ((myTrackBar)контрол).Value;
		}
		
		/// <summary>
		/// Null is accepted as 0; only an exact int type is accepted otherwise.
		/// </summary>
		protected virtual bool приведениеТипа(object obj, ref int value) {
			if (obj==null) {
				value=0;
				return true;
			}
			
			if (obj.GetType()!=typeof(int)) {
				return false;
			}
			
			value=(int)obj;
			return true;
		}

		protected virtual void сменаЗначения(object sender, System.EventArgs e) {
		}
		#endregion
	}
	
	/// <summary>
	/// Lists the converter's standard values as strings in a drop-down. Picking one closes the
	/// drop-down and returns the matching standard value.
	/// </summary>
	public abstract class StandartValuesEditorWithToolTip : UITypeEditor
	{
		System.ComponentModel.TypeConverter converter;
		public StandartValuesEditorWithToolTip(System.ComponentModel.TypeConverter converter)
		{
			this.converter=converter;
		}
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc==null)
				return value;
			System.ComponentModel.TypeConverter converter = this.converter;
			System.Collections.ICollection stdValues=converter.GetStandardValues(context);
			// A null or empty set of standard values means there is nothing to list, so the
			// original value returns.
			if (stdValues==null || stdValues.Count==0)
				return value;
			System.Collections.ArrayList values=new System.Collections.ArrayList(stdValues);
			System.Windows.Forms.ListBox listBox=new System.Windows.Forms.ListBox();
			// Items are added in the same order as values, so a list index also indexes values.
			foreach(object _value in values)
				listBox.Items.Add(converter.ConvertTo(context, System.Windows.Forms.Application.CurrentCulture, _value, typeof(string)));
			BeforeDropDown(listBox);
			// Preselection is by equality of the converted strings. The close handler is attached
			// only afterwards, so this initial selection does not close the drop-down.
			listBox.SelectedItem=converter.ConvertTo(context, System.Windows.Forms.Application.CurrentCulture, value, typeof(string));
			listBox.SelectedIndexChanged +=new EventHandler(c_SelectedIndexChanged);
			listBox.Tag=edSvc;
			edSvc.DropDownControl(listBox);
			listBox.SelectedIndexChanged -=new EventHandler(c_SelectedIndexChanged);
			// If nothing is selected after closing, the original value is kept.
			if (listBox.SelectedIndex<0)
				return value;
			
			//вызов предка не нужен, потому что он обращает внимание на флаг editorvalueOnly, а ведь ес-но не известно какой флаг надо установить а какой сбросить
			//если будет нужно, то восстановить его в наследнике
			return get_SelectedValue(listBox, values, provider, value);
		}
		/// <summary>
		/// Any selection change closes the drop-down, using the editor service stored in Tag.
		/// </summary>
		void c_SelectedIndexChanged(object sender, EventArgs e)
		{
			((System.Windows.Forms.Design.IWindowsFormsEditorService)((System.Windows.Forms.ListBox)sender).Tag).CloseDropDown();
		}
		protected virtual void BeforeDropDown(System.Windows.Forms.ListBox listBox)
		{}
		/// <summary>
		/// By default, maps the list index back to the standard value. Overrides get the provider
		/// and the original value as well.
		/// </summary>
		protected virtual object get_SelectedValue(System.Windows.Forms.ListBox listBox, System.Collections.ArrayList stdValues, IServiceProvider provider, object defaultValue)
		{
			return stdValues[listBox.SelectedIndex];
		}
		/// <summary>
		/// Finds the grid cell's bounds by reflection: an AccessibilityObject property on the
		/// provider, then its Bounds. If either is absent, r stays Empty and no balloon appears.
		/// </summary>
		protected void показатьToolTip(IServiceProvider provider, string text)
		{
			System.Drawing.Rectangle r = System.Drawing.Rectangle.Empty;
			System.Reflection.PropertyInfo PropinfoAccessibilityObject = provider.GetType().GetProperty("AccessibilityObject");
			if (PropinfoAccessibilityObject!=null)
			{
				System.Reflection.PropertyInfo PropRect = PropinfoAccessibilityObject.PropertyType.GetProperty("Bounds");
				if (PropRect!=null)
				{
					object o=PropinfoAccessibilityObject.GetValue(provider, null);
					r=(System.Drawing.Rectangle)PropRect.GetValue(o, null);
				}
			}
			
			if (r!=System.Drawing.Rectangle.Empty)
			{
				// The balloon is parented to the editor service cast to Control and shown centred
				// below the cell bounds.
				BalloonCS.MessageBalloon toolTip=new BalloonCS.MessageBalloon((System.Windows.Forms.Control)provider.GetService(typeof(IWindowsFormsEditorService))){Text=text};
				toolTip.Show(r.X+r.Width/2, r.Bottom);
				// The helper is not stored; its own timer handles removal.
				new УборкаПодсказки(toolTip);
			}
		}
		/// <summary>
		/// Disposes the balloon 4000 ms after creation and stops its timer, so it fires once.
		/// </summary>
		class УборкаПодсказки
		{
			BalloonCS.MessageBalloon toolTip;
			System.Windows.Forms.Timer timer;
			public УборкаПодсказки(BalloonCS.MessageBalloon toolTip)
			{
				this.toolTip=toolTip;
				this.timer = new System.Windows.Forms.Timer();
				this.timer.Interval=4000;
				this.timer.Tick +=new EventHandler(timer_Tick);
				this.timer.Start();
			}
			void timer_Tick(object sender, EventArgs e)
			{
				this.toolTip.Dispose();
				this.timer.Stop();
			}
		}
	}
	/// <summary>
	/// The stored value is a time gap. It is converted to a speed and unit for the dialog, then
	/// parsed back into a gap after the drop-down closes.
	/// </summary>
	public class VideoStreamSpeedEditor : System.Drawing.Design.UITypeEditor
	{
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
		}
		
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc==null)
				return value;
			
			// Null or any other type starts from VideoStreamSpeed.Zero.
			VideoStreamSpeed vsp = value is VideoStreamSpeed ? (VideoStreamSpeed)value : VideoStreamSpeed.Zero;
			СкоростьЗаписиDialog спd = new_СкоростьЗаписиDialog();
			float val;
			String unit;
			СкоростьЗаписиConverter.ПеревестиПериодВСкорость(vsp.TimeGap, out val, out unit);
			// Rounded to an int, so a fractional speed is lost before the dialog shows it.
			спd.Значение=(int)Math.Round(val);
			спd.Единицы = unit;
			edSvc.DropDownControl(спd);
			СкоростьЗаписиConverter converter = new СкоростьЗаписиConverter();
			try {
				
				// Round trip through the converter as the string "<value> <unit>". The parse
				// result, cast to int, becomes the new time gap.
				vsp = VideoStreamSpeed.FromTimegap((int)converter.ConvertFrom(спd.Значение.ToString()+" "+спd.Единицы));	//exceptions catch here
			}
			catch {
				return value;
			}
			return vsp;
		}

        /// <summary>
        /// Override point for supplying a dialog with a different set of allowed values.
        /// </summary>
        protected virtual СкоростьЗаписиDialog new_СкоростьЗаписиDialog()
        {
            return new СкоростьЗаписиDialog(СкоростьЗаписиEditor.допустимыеЗначения);
        }
	}
	/// <summary>
	/// Offers the known secondary stream URLs of the selected cameras and returns the chosen URL
	/// string.
	/// </summary>
	public class URL2Editor : System.Drawing.Design.UITypeEditor
	{

		// Indicates whether the UITypeEditor provides a form-based (modal) dialog,
		// drop down dialog, or no UI outside of the properties window.
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			// With no candidate URLs, the property shows no drop-down button.
			if (context != null && GetUrls(context).Count!=0)
				return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
			
			return System.Drawing.Design.UITypeEditorEditStyle.None;
		}
		
		
		// Displays the UI for editing the property value.
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// A null value becomes an empty string so ToString below has an object.
			if (value == null)
				value = System.String.Empty;
			
			SortedSet<IPCamURLDescription> ur = GetUrls(context);
			if (ur.Count==0)
				return value;
			
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc != null)
			{
				System.Windows.Forms.ListBox listBox = new System.Windows.Forms.ListBox();
				foreach (IPCamURLDescription url in ur)
					listBox.Items.Add(url);
				
				String text = value.ToString();
				// Items are description objects, not strings, so preselection happens only if an
				// item compares equal to this text.
				listBox.SelectedItem=text;
				listBox.Tag=edSvc;
				listBox.SelectedIndexChanged +=new EventHandler(listBox_SelectedIndexChanged);
				edSvc.DropDownControl(listBox);
				// Returns the URL string of the chosen description, not the description object.
				if (listBox.SelectedItem!=null)
					return ((IPCamURLDescription)listBox.SelectedItem).URL;
			}
			
			return value;
		}
		
		
		#region прочие методы
		/// <summary>
		/// Accepts one camera or a collection; each collection element is cast to IPКамера, so any
		/// other element type throws. The SortedSet merges duplicates and orders entries by its
		/// comparer.
		/// </summary>
		static SortedSet<IPCamURLDescription> GetUrls(System.ComponentModel.ITypeDescriptorContext context)
		{
			SortedSet<IPCamURLDescription> urls = new SortedSet<IPCamURLDescription>();
			IPКамера ipCamOne=context.Instance as IPКамера;
			if (ipCamOne!=null)
				AddUrls2(ipCamOne, urls);
			
			if (context.Instance is System.Collections.ICollection)
				foreach(object o in ((System.Collections.ICollection)context.Instance))
					AddUrls2((IPКамера)o, urls);
			
			return urls;
		}
		/// <summary>
		/// The description's own list is preferred. A single computed URL is used only when that
		/// list or the description is missing, and an empty result is skipped.
		/// </summary>
		static void AddUrls2(IPКамера ipCam, SortedSet<IPCamURLDescription> urls)
		{
			IPCamDescription desc=ipCam.Description;
			if (desc!=null && desc.PossibleUrls2!=null)
			{
				foreach(IPCamURLDescription des in desc.PossibleUrls2)
					urls.Add(des);
			}
			else
			{
				String url=GetValidURL2(ipCam.Model, ipCam.Протокол, desc);
				if(!String.IsNullOrEmpty(url))
					urls.Add(new IPCamURLDescription(url));
			}
		}

		private void listBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			((System.Windows.Forms.Design.IWindowsFormsEditorService)((System.Windows.Forms.Control)sender).Tag).CloseDropDown();
		}
		#endregion
		#region внутренние расчёты
		/// <summary>
		/// An explicit URL2 in the description wins. Otherwise the model checks run in this order
		/// and the first match returns its fixed path, so order matters for a model matching
		/// several checks. No match yields an empty string, which AddUrls2 drops.
		/// </summary>
		internal static String GetValidURL2(IPCamModelType model, IPCamProtocolType protocol, IPCamDescription desc)
		{
			if (desc!=null && !String.IsNullOrEmpty(desc.URL2))
				return desc.URL2;

			if (IPCamModelHelper.IsACTi(model))
				return "track2";
			if(IPCamModelHelper.IsHUNTLikeCam(model))
				return "v2";
			if (IPCamModelHelper.IsDynacolorRTSP(model, protocol))
				return "h264_2";
			if (IPCamModelHelper.IsSurveon(model))
				return "stream2";
			if (IPCamModelHelper.IsITXorLTV(model))
				return "live/second";
			if (IPCamModelHelper.IsNEVIO_HD(model))
				return "streaming/channels/1";
			if (IPCamModelHelper.IsS3Vision(model))
				return "cam1/h264-1";
			if (IPCamModelHelper.IsPanasonic_WV(model))
				return "MediaInput/h264/stream_2";
			if (IPCamModelHelper.IsDahua(model))
				return "cam/realmonitor?channel=1&subtype=1";
			if (IPCamModelHelper.IsEtrovisionRTSP(model, protocol))
				return "rtpvideo2.sdp";
			if (IPCamModelHelper.IsHikVisionMpx(model))
				return "h264/ch1/sub/av_stream";
			if (IPCamModelHelper.IsMicroDigital(model))
				return "cam0_1";
			if (IPCamModelHelper.IsBrickCom(model))
				return "channel2";
			if (IPCamModelHelper.IsAXIS(model))
				return "axis-media/media.amp?streamprofile=v2";
			if (IPCamModelHelper.IsSony(model))
				return "media/video2";
			if (IPCamModelHelper.IsSunellLikeCam(model))
				return "snl/live/1/2/Ux/sido=-Ux/sido=";
			if (IPCamModelHelper.IsNewSamsungRTSP(model, protocol))
				return "3/media.smp";
			
			return String.Empty;
		}
        #endregion
    }
	/// <summary>
	/// Volume slider that applies the volume live to every selected object while the user drags it.
	/// </summary>
	public class VolumeEditor : System.Drawing.Design.UITypeEditor
	{
		/// <summary>
		/// Holds the selected objects for the lifetime of one drop-down.
		/// </summary>
		class УстановщикГромкости
		{
			private System.Collections.ICollection звуки;

			public УстановщикГромкости(System.Collections.ICollection звуки)
			{
				this.звуки = звуки;
			}
			
			public void громкостьИзменена(object sender, System.EventArgs e)
			{
				// The slider position is converted with volume2int before being assigned to each
				// object.
				int volume = ВидеоКлиент.utils.Convertors.VolumeConverter.volume2int(((System.Windows.Forms.TrackBar)sender).Value);
				foreach (Imp.IОбъектСГромкостью o in звуки)
					o.Громкость = volume;
			}

			/// <summary>
			/// Switches slider-editing mode on before the drop-down shows; закончить switches it
			/// off after it closes.
			/// </summary>
			public void слушать()
			{
				foreach (Imp.IОбъектСРедакторамиБегунками o in звуки)
					o.РежимРедактированияБегунками = true;
			}
			public void закончить()
			{
				foreach (Imp.IОбъектСРедакторамиБегунками o in звуки)
					o.РежимРедактированияБегунками=false;
			}
		}
		
		
		// Indicates whether the UITypeEditor provides a form-based (modal) dialog, 
		// drop down dialog, or no UI outside of the properties window.
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			if (context == null)
				return base.GetEditStyle(context);

			
			bool enabled = false;
			// For a collection, the button appears if at least one object is on. For one object,
			// it follows that object's state. Any other instance gives None.
			if (context.Instance is System.Collections.ICollection)
			{
				foreach (Imp.IОбъектСГромкостью o in ((System.Collections.ICollection)context.Instance))
				{
					if (o.Состояние == ВклВыклType.Вкл) { enabled = true; break; }
				}
			}
			else if (context.Instance is Imp.IОбъектСГромкостью)
			{
				enabled = ((Imp.IОбъектСГромкостью)context.Instance).Состояние == ВклВыклType.Вкл;
			}
			
			if (!enabled) 
				return System.Drawing.Design.UITypeEditorEditStyle.None;

			return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
		}

		
		// Displays the UI for editing the property value.
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
			if (edSvc == null)
				return value;

			System.Collections.ICollection should=null;
			// A single object is wrapped in an array so the setter treats one and many the same
			// way.
			if (context.Instance is System.Collections.ICollection) should=(System.Collections.ICollection)context.Instance;
			else should = new Imp.IОбъектСГромкостью[1]{(Imp.IОбъектСГромкостью)context.Instance};
			
			УстановщикГромкости установщик = new УстановщикГромкости(should);
			myTrackBar trB = new myTrackBar();
			trB.приписка = "%";
			trB.ValueChanged += new EventHandler(установщик.громкостьИзменена);
			trB.TrackBar.SetRange(0, 100);
			trB.TrackBar.TickFrequency = 10;
			trB.min = 0;
			trB.max = 100;
			// A null value starts at 100 before conversion to a slider position.
			int volume = value == null ? trB.max : (int)value;
			trB.Value = ВидеоКлиент.utils.Convertors.VolumeConverter.int2volume(volume);
			установщик.слушать();
			edSvc.DropDownControl(trB);
			установщик.закончить();
			
			// The result is reconverted from the slider position, so it is the slider's quantized
			// volume rather than the incoming one.
			return ВидеоКлиент.utils.Convertors.VolumeConverter.volume2int(trB.Value);
		}
	}
	/// <summary>
	/// Display converter for a PTZ address: 0 shows as "Не назначен", other numbers as is. Strings
	/// cannot be converted back.
	/// </summary>
	public class Адрес_PTZ_Convertor : System.ComponentModel.TypeConverter
	{
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return false;
			
			return base.CanConvertFrom(context, sourceType);
		}
		// Overrides the ConvertTo method of TypeConverter.
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType==typeof(string) && value!=null)
				if ((int)value==0)
					return "Не назначен";
				else
					return value.ToString();
			else
				return base.ConvertTo(context, culture, value, destinationType);
		}
	}
	/// <summary>
	/// Numeric drop-down whose upper bound depends on the input's PTZ protocol.
	/// </summary>
	public class Адрес_PTZ_Editor : System.Drawing.Design.UITypeEditor
	{
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
		}
		
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Null is treated as 0; a non-int value is returned untouched.
			if (value==null)
				value=0;
			
			if (value.GetType()!=typeof(int))
				return value;

			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc!=null)
			{
				Видеовход ви = (Видеовход)context.Instance;
				System.Windows.Forms.NumericUpDown numUD=new System.Windows.Forms.NumericUpDown();
				// The minimum is 1. The maximum is 255, 64 or 99 for the listed protocols, and 96
				// otherwise.
				numUD.Minimum=1;
				if (ви.PTZ_Протокол==PTZ.ProtocolType.Pelco_D)
					numUD.Maximum=255;
				else if (ви.PTZ_Протокол==PTZ.ProtocolType.PelcoD_Intellect || ви.PTZ_Протокол==PTZ.ProtocolType.Pelco_P)
					numUD.Maximum=64;
				else if (ви.PTZ_Протокол==PTZ.ProtocolType.ВидеозаписьV1399)
					numUD.Maximum = 99;
				else
					numUD.Maximum=96;

				// Clamps into range, so 0 opens at 1 and 300 opens at 255 when the maximum is 255.
				// This means 0 cannot be picked here.
				numUD.Value=Math.Min(Math.Max((int)value, 1), numUD.Maximum);
				edSvc.DropDownControl(numUD);
				
				// NumericUpDown holds a decimal, which is cast back to int.
				return (int)numUD.Value;
			}
			
			return value;
		}
	}
}
