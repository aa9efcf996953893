/*
 * Drop-down editors that let a property grid pick a source marker from the server object tree,
 * plus one editor for a time-zone bit mask. Each marker editor builds the tree through the shared
 * base class and shows it in a drop-down. After the drop-down closes, it reads the object left in
 * the inherited result and returns that object's marker. Subclasses differ only in the overrides
 * that decide which tree objects may be chosen, which may be added to the tree, and how they are
 * coloured. The time-zone editor instead lists zones as a checked list and turns the checked items
 * back into flags.
 */
namespace ВидеоКлиент.utils.Editors
{
	using System;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.ComponentModel;
	using vi;
	using ВидеоКлиент.Imp;
	using ВидеоКлиент.utils.Convertors;
	using ВидеоКлиент.utils.Dialogs;
	using CommonControls.Dialogs;
	using utils;

	/// <summary>
	/// Выбор объекта для маркера
	/// </summary>
	public class МаркерEditor : МаркерEditorBase
	{
		/// <summary>
		/// Saved from the last EditValue call, so that SetTextResult can format the marker with the
		/// same context after EditValue has returned.
		/// </summary>
		ITypeDescriptorContext context;
		ДиспетчерСерверов диспетчерСерверов;

		/// <summary>
		/// Returns the original value untouched when any of the three required services is missing.
		/// Otherwise it returns the chosen object's marker, or МаркерИсточника.Empty when the final
		/// result is not an object with a marker. This means closing with no marker object selected
		/// clears the property.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			диспетчерСерверов = (ДиспетчерСерверов)context.GetService(typeof(ДиспетчерСерверов));
			var objectsInspector = (IObjectsInspector)context.GetService(typeof(IObjectsInspector));
			if (service == null || диспетчерСерверов == null || objectsInspector == null)
				return value;

			imageList = objectsInspector.ImageList;
			this.context = context;
			string text = string.Empty;
			result = null;
			if (value != null)
			{
				// The current marker is resolved back to a tree object, so that the tree opens
				// with a starting result and the combo shows the current text.
				result = Helpers.найтиОбъектПоМаркеру(диспетчерСерверов, null, (МаркерИсточника)value, false) as IОбъектВДереве;
				text = МаркерConverter.convert2string((МаркерИсточника)value, context);
			}

			// The combo creates its tree only through the создатьХрень event and releases it
			// through удалитьХрень. The tree therefore exists only while the combo asks for it.
			c = new ComboBoxСЛюбойХренью();
			c.создатьХрень += new EventHandler(c_создатьХрень);
			c.удалитьХрень += new EventHandler(c_удалитьХрень);
			c.Text = text;
			// This blocks until the drop-down is closed. The result is read only after this call
			// returns.
			service.DropDownControl(c);

			// The handlers are detached once the drop-down is gone, so the combo no longer calls
			// back into this editor.
			c.создатьХрень -= new EventHandler(c_создатьХрень);
			c.удалитьХрень -= new EventHandler(c_удалитьХрень);

			var objectWithMarker = result as IОбъектСМаркером;
			if (objectWithMarker == null)
				return МаркерИсточника.Empty;
			return objectWithMarker.Маркер;
		}

		ComboBoxСЛюбойХренью c;
		System.Windows.Forms.ImageList imageList;

		/// <summary>
		/// Shows the text of the current result in the combo box. A result that has no marker is
		/// displayed as the text of МаркерИсточника.Empty.
		/// </summary>
		protected override void SetTextResult()
		{
			var objectWithMarker = result as IОбъектСМаркером;
			var marker = objectWithMarker != null ? objectWithMarker.Маркер : МаркерИсточника.Empty;

			c.Text = МаркерConverter.convert2string( marker, context );
		}

		void c_создатьХрень( object sender, EventArgs e )
		{
			CreateTree( imageList, диспетчерСерверов );
			tree.Resize += tree_Resize;
			c.Хрень = tree;
		}
		/// <summary>
		/// Detaches every base-class tree handler before disposing the tree. It does nothing when
		/// the combo holds no tree.
		/// </summary>
		void c_удалитьХрень( object sender, EventArgs e )
		{
			if ( c.Хрень == null )
				return;

			var t = (TreeView)c.Хрень;
			t.AfterSelect -= tree_AfterSelect;
			t.BeforeSelect -= tree_BeforeSelect_отменаВыделения;
			t.BeforeSelect -= tree_BeforeSelect_Toggle;
			t.BeforeCollapse -= tree_BeforeCollapse;
			t.AfterCollapse -= tree_AfterCollapse;
			t.AfterExpand -= tree_AfterExpand;

			t.Dispose();
		}

		/// <summary>
		/// Keeps the tree at least as tall as it is wide. For example, a 200×120 tree becomes
		/// 200×200, while a 120×200 tree is left alone.
		/// </summary>
		void tree_Resize( object sender, EventArgs e )
		{
			var t = (Control)sender;
			if ( t.Height < t.Width )
				t.Height = t.Width;
		}
	}

	/// <summary>
	/// Выбор маркера
	/// </summary>
	public class МаркерДляPropertyGridHostRegEditor : МаркерEditorBase
	{
		/// <summary>
		/// Shows the tree itself as the drop-down instead of a combo box, and a double click closes
		/// it. When the chosen marker's host is a NetAddress, the marker is cloned with the host
		/// that the dispatcher maps it to. Any other marker is returned as it is, including Empty
		/// when nothing with a marker was chosen.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			var diapatcher = (ДиспетчерСерверов)context.GetService(typeof(ДиспетчерСерверов));
			var objectsInspector = (IObjectsInspector)context.GetService(typeof(IObjectsInspector));
			if (service == null || diapatcher == null || objectsInspector == null)
				return value;

			result = null;
			if (value != null)
			{
				result = Helpers.найтиОбъектПоМаркеру(diapatcher, null, (МаркерИсточника)value, true) as IОбъектВДереве;
			}

			CreateTree(objectsInspector.ImageList, diapatcher);
			tree.DoubleClick += tree_DoubleClick;
			tree.Tag = service;
			var dialogManager = (IДиалогManager)context.GetService(typeof(IДиалогManager));
			if (dialogManager != null)
			{
				// The width of the dialog panel is used only when a dialog manager is available.
				// Otherwise the tree keeps the width given by CreateTree.
				tree.Width = dialogManager.PanelWidth;
			}
			service.DropDownControl(tree);
			// Runs after the drop-down has closed. The tree is not reused, so its handlers are
			// detached and it is disposed before the result is read.
			tree.AfterSelect -= tree_AfterSelect;
			tree.BeforeSelect -= tree_BeforeSelect_отменаВыделения;
			tree.BeforeSelect -= tree_BeforeSelect_Toggle;
			tree.BeforeCollapse -= tree_BeforeCollapse;
			tree.AfterCollapse -= tree_AfterCollapse;
			tree.AfterExpand -= tree_AfterExpand;
			tree.Dispose();
			var obj = result as IОбъектСМаркером;
			var marker = obj != null ? obj.Маркер : МаркерИсточника.Empty;
			if (marker.Host is Domination.Net.NetAddress na && na != null)
			{
				var host = diapatcher.HostConnectToHostReg(na);
				return marker.Clone(host);
			}
			return marker;
		}

		void tree_DoubleClick(object sender, EventArgs e)
		{
			service.CloseDropDown();
		}
	}

	/// <summary>
	/// Выбор камеры для PropertyGrid
	/// </summary>
	public class МаркерКамерыДляPropertyGridEditor : МаркерДляPropertyGridHostRegEditor
	{
		Domination.Net.Host host;
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The host is taken from the object being edited before the tree is built, because
			// both filters compare against it. When the instance has no marker, the host is
			// Host.Empty.
			host = (context?.Instance as IОбъектСМаркером)?.Маркер.Host ?? Domination.Net.Host.Empty;
			return base.EditValue(context, provider, value);
		}

		/// <summary>
		/// Only video inputs on the same host as the edited object can be chosen, and inputs with
		/// IsAdam set are excluded.
		/// </summary>
		protected override bool можемВыбратьОбъект(IОбъектВДереве объект)
		{
			var v = объект as IВидеовход;
			return v != null && v.Host == host && !v.IsAdam;
		}

		/// <summary>
		/// The tree holds the selectable video inputs plus servers on the same host. Every other
		/// object type is left out.
		/// </summary>
		protected override bool можемДобавитьОбъект(IОбъектВДереве объект)
		{
			switch (объект)
			{
				case IВидеовход v: return v.Host == host && !v.IsAdam;
				case IСервер cc: return cc.Host == host;
			}
			return false;
		}
	}

	/// <summary>
	/// Выбор камеры из библиотеки, но при этом камероподобных объектов
	/// </summary>
	public class МаркерКамерыEditor : МаркерEditor
	{
		/// <summary>
		/// Only markers of type Видеокамера can be chosen. Video inputs and servers are also placed
		/// in the tree, but they cannot be selected.
		/// </summary>
		protected override bool можемВыбратьОбъект(IОбъектВДереве объект)
		{
			var о = объект as IОбъектСМаркером;
			var m = о != null ? о.Маркер : МаркерИсточника.Empty;
			return m.Тип == ТипИсточникаEnum.Видеокамера;
		}
		protected override bool можемДобавитьОбъект(IОбъектВДереве объект)
		{
			var о = объект as IОбъектСМаркером;
			var m = о != null ? о.Маркер : МаркерИсточника.Empty;
			return можемВыбратьОбъект(объект) ||
				m.Тип == ТипИсточникаEnum.Видеовход || m.Тип == ТипИсточникаEnum.Сервер;
		}
	}

	/// <summary>
	/// Выбор камеры из свойст тревоги
	/// </summary>
	public class МаркерОбъектаСОповещениемEditor : МаркерEditor
	{
		/// <summary>
		/// Eight marker types can be chosen. The adding filter also places six more types in the
		/// tree that cannot be selected.
		/// </summary>
		protected override bool можемВыбратьОбъект(IОбъектВДереве объект)
		{
			var о = объект as IОбъектСМаркером;
			var m = о != null ? о.Маркер : МаркерИсточника.Empty;
			return	m.Тип == ТипИсточникаEnum.Видеовход ||
				m.Тип == ТипИсточникаEnum.Видеокамера ||
				m.Тип == ТипИсточникаEnum.Поток ||
				m.Тип == ТипИсточникаEnum.УстройствоВхода ||
				m.Тип == ТипИсточникаEnum.Сервер ||
				m.Тип == ТипИсточникаEnum.КанальСервера ||
				m.Тип == ТипИсточникаEnum.Автомат ||
				m.Тип == ТипИсточникаEnum.ИПУ;
		}

		protected override bool можемДобавитьОбъект(IОбъектВДереве объект)
		{
			var о = объект as IОбъектСМаркером;
			var m = о != null ? о.Маркер : МаркерИсточника.Empty;
			return можемВыбратьОбъект(объект) ||
				m.Тип == ТипИсточникаEnum.Пользователь ||
				m.Тип == ТипИсточникаEnum.Раскладка ||
				m.Тип == ТипИсточникаEnum.Тур ||
				m.Тип == ТипИсточникаEnum.УстройствоВыхода ||
				m.Тип == ТипИсточникаEnum.ЛогическоеУстройство ||
				m.Тип == ТипИсточникаEnum.Макрос;
		}
	}

	/// <summary>
	/// Выбор управляемой камеры для PropertyGrid
	/// </summary>
	public class МаркерУправляемойPTZКамерыEditor : МаркерДляPropertyGridHostRegEditor
	{
		Видеовход instance;
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Remembered so that the edited video input is kept out of its own list of candidates.
			instance = context?.Instance as Видеовход;
			return base.EditValue(context, provider, value);
		}
		/// <summary>
		/// A camera or an empty marker can be chosen, so the property can also be cleared.
		/// </summary>
		protected override bool можемВыбратьОбъект(IОбъектВДереве объект)
		{
			var о = объект as IОбъектСМаркером;
			var m = о != null ? о.Маркер : МаркерИсточника.Empty;
			return	m.Тип == ТипИсточникаEnum.Видеокамера ||
				m.IsEmpty();
		}

		protected override bool можемДобавитьОбъект(IОбъектВДереве объект)
		{
			// A null object is accepted. This is the only case that passes without a marker-type
			// check.
			if (объект == null)
				return true;
			if (объект.Equals(instance))
				return false;
			var o = объект as IОбъектСМаркером;
			var m = o != null ? o.Маркер : МаркерИсточника.Empty;
			// servers are added so their cameras can be reached
			return	m.Тип == ТипИсточникаEnum.Видеокамера ||
				m.Тип == ТипИсточникаEnum.Видеовход || m.Тип == ТипИсточникаEnum.Сервер;
		}
		protected override bool добавлятьНичего { get { return true; } }

		/// <summary>
		/// A controllable PTZ input keeps the default colour, and a controllable non-PTZ input is
		/// grey. A PTZ input that cannot be controlled is red, and a non-PTZ one that cannot be
		/// controlled is light pink. Objects that are not a Видеовход keep the default colour.
		/// </summary>
		protected override Color выбратьЦвет(IОбъектВДереве объект, Color defaultColor)
		{
			var v = объект as Видеовход;
			if (v == null)
				return defaultColor;

			// An input counts as PTZ only when it has PTZ settings, is switched on, its server
			// version supports PTZ3, and its protocol is PelcoD or Onvif.
			bool PTZ = v.PTZ != null && v.Состояние == ВклВыклType.Вкл && v.Сервер.Версия.ПоддерживаемPTZ3 &&
				(v.PTZ_Протокол == global::PTZ.ProtocolType.PelcoD || v.PTZ_Протокол == global::PTZ.ProtocolType.Onvif);
			if (!v.МожемУправлять)
				return PTZ ? Color.Red : Color.LightPink;
			return PTZ ? defaultColor : SystemColors.GrayText;
		}
	}

	/// <summary>
	/// Выбор маски временных зон
	/// </summary>
	public class МаскаВременныхЗонEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		const int bmpWidth = 16;
		const int bmpHeight = 16;
		/// <summary>
		/// Draws one coloured square for each set bit. Bit i uses colour i from ЦветаПоПорядку, and
		/// the squares are laid out left to right. For bounds 16 high, the border is 16/8 = 2,
		/// giving 12×12 squares that step 14 px to the right.
		/// </summary>
		public override void PaintValue(PaintValueEventArgs e)
		{
			if (!(e.Value is ФлагиВременныхЗон))
			{
				return;
			}
			var flags = (ФлагиВременныхЗон)e.Value;
			var rectangle = new Rectangle(e.Bounds.Location, new Size(e.Bounds.Height, e.Bounds.Height));
			int borderWidth = rectangle.Height / 8;
			rectangle.Inflate(-borderWidth, -borderWidth);
			if ((rectangle.Width <= 0) || (rectangle.Height <= 0)) return;
			var colors = ВременнаяЗонаControl.ЦветаПоПорядку;
			for (int i = 0; i < colors.Length; i++)
			{
				if ((((int)1 << i) & ((int)flags)) != 0)
				{
					using (Brush brush = new SolidBrush(colors[i]))
					{
						e.Graphics.FillRectangle(brush, rectangle);
						e.Graphics.DrawRectangle(SystemPens.Control, rectangle);
					}
					rectangle.Offset(rectangle.Width + 2, 0);
					// The last square is clipped to the right edge. Drawing stops once no width is
					// left.
					if (rectangle.Right > e.Bounds.Right) rectangle.Width = e.Bounds.Right - rectangle.X;
					if (rectangle.Width <= 0) break;
				}
			}
		}

		/// <summary>
		/// Opens a checked list with one item per zone and returns the OR of the flags of the
		/// checked items. The original value is returned when either service is missing.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			var временныеЗоны = (IВременнаяЗонаControl)provider.GetService(typeof(IВременнаяЗонаControl));
			if (service == null || временныеЗоны == null)
				return value;
			TimeSpan[] концыЗон = new TimeSpan[временныеЗоны.Зоны.Length];
			ВременнаяЗонаControl.пересчитатьКонцыВременныхЗон(временныеЗоны.Зоны, ref концыЗон);
			var flags = (ФлагиВременныхЗон)value;
			var imageList = new ImageList();
			imageList.ColorDepth = ColorDepth.Depth32Bit;
			imageList.ImageSize = new Size(bmpWidth, bmpHeight);
			var lb = new GCheckedListBox();
			lb.CheckOnClick = true;
			lb.ImageList = imageList;
			foreach (var зона in временныеЗоны.Зоны)
			{
				// Zones whose number has no matching colour get no item. Their bits are also
				// dropped from the result, because the flags are rebuilt only from the checked
				// items.
				if (зона.ПорядковыйНомер > ВременнаяЗонаControl.ЦветаПоПорядку.Length - 1) continue;
				imageList_AddColor(imageList, ВременнаяЗонаControl.ЦветаПоПорядку[зона.ПорядковыйНомер]);
				string s = " ";
				if (зона.Включена)
					s += зона.Начало + " - " + Helpers.TimeSpan_ToStringWithoutDay(концыЗон[зона.ПорядковыйНомер]);
				else
					s += "Выключена";
				// The index refers to the swatch that imageList_AddColor has just added for this
				// zone.
				var item = new GListBoxItem(s, imageList.Images.Count - 1);
				if (!зона.Включена)
					item.Color = SystemColors.GrayText;
				item.Tab = 1;
				// Each item carries the single bit for its zone. For example, zone 2 gives flag 4,
				// and the item starts checked when bit 4 is set in the current value.
				ФлагиВременныхЗон f = (ФлагиВременныхЗон)(1 << зона.ПорядковыйНомер);
				item.Tag = f;
				lb.Items.Add(item, (flags & f) != 0);
			}
			service.DropDownControl(lb);
			imageList.Dispose();
			// The mask is rebuilt from nothing, so unchecking every item returns НИКОГДА.
			flags = ФлагиВременныхЗон.НИКОГДА;
			foreach (GListBoxItem item in lb.CheckedItems)
				flags |= ((ФлагиВременныхЗон)item.Tag);
			return flags;
		}

		/// <summary>
		/// Adds a 16×16 bitmap filled with one colour, which serves as a zone swatch in the list.
		/// </summary>
		private static void imageList_AddColor(ImageList imageList, Color color)
		{
			var bmp = new Bitmap(bmpWidth, bmpHeight);
			using (var gr = Graphics.FromImage(bmp))
			{
				using (var br = new SolidBrush(color))
				{
					gr.FillRectangle(br, 0, 0, bmpWidth, bmpHeight);
					imageList.Images.Add(bmp);
				}
			}
		}

	}
}
