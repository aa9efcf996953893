/*
 * Drop-down property-grid editors for the fields of macro commands. Each EditValue asks the
 * provider for the Windows Forms editor service and returns the value unchanged when it is
 * missing. Otherwise it builds a ComboBox, a dialog or a tree, shows it with DropDownControl
 * (which blocks until the drop-down closes), and converts the final selection back into the
 * property's stored form. Several editors read the server or its IO devices from the command being
 * edited (context.Instance). КомандаEditor is a template for byte-coded command lists.
 * МаркерEditorBase keeps the service, the chosen object and the tree in fields that its tree event
 * handlers share.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel;
using ListViewEx;
using ВидеоКлиент.Imp.Макросы;
using ВидеоКлиент.utils.Dialogs;
using ВидеоКлиент.utils.Dialogs.Макросы;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.Imp.Hardware;
using System.Reflection;
using MyMenu;
using System.Linq;
using System.Collections;
using ВидеоКлиент.Imp;
using commonUtils;
using ВидеоКлиент.Imp.ОбъектыНастройки;

namespace ВидеоКлиент.utils.Editors
{
    /// <summary>
    /// Subclasses supply the entry names, a mapping from the stored value to a list index, and a
    /// mapping from the chosen name back to the stored value; EditValue runs the drop-down between
    /// these two mappings.
    /// </summary>
    public abstract class КомандаEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The service is present only when a property grid hosts the editor; without it the
            // value is returned as is and nothing is edited.
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null) return value;
            ComboBox control = new ComboBox();
            control.DropDownStyle = ComboBoxStyle.DropDownList;
            // command2index must return an index into this same array, because SelectedIndex is
            // set from it before the list is shown so the current command appears highlighted.
            control.Items.AddRange(списокКомманд);
            control.SelectedIndex = command2index(value);
            // DropDownControl returns only after the drop-down closes, so the code below reads the
            // user's final choice.
            service.DropDownControl(control);
            // Nothing is selected when the list was empty or the index was -1; the original value
            // is then kept.
            if (control.SelectedItem == null)
                return value;
            // The chosen text is mapped back to a stored value, and text the subclass does not
            // recognise falls back to the original value.
            return string2command(control.SelectedItem.ToString(), value);
        }

        /// <summary>
        /// Entry names, shown in this order.
        /// </summary>
        protected abstract String[] списокКомманд
        {
            get;
        }

        /// <summary>
        /// value may be null, and each implementation picks its own default for that case.
        /// </summary>
        protected abstract int command2index(Object value);

        /// <summary>
        /// defaultValue is returned for any name the implementation does not map.
        /// </summary>
        protected abstract Object string2command(String value, Object defaultValue);
    }

    //------------------------
    public class КомандаСменногоНосителяЗаписи_Editor : КомандаEditor
    {
        protected override String[] списокКомманд
        {
            get
            {
                return КомандаСменногоНосителяЗаписи.списокКомманд;
            }
        }

        protected override int command2index(Object value)
        {
            // A null value is treated as 29, the code that string2command gives for "Копировать",
            // so a new command shows that entry.
            return КомандаСменногоНосителяЗаписи.command2index(
                    value != null
                    ? (byte)value
                    : (byte)29);
        }

        protected override object string2command(string value, object defaultValue)
        {
            // Only two names are mapped: picking "Удалить" stores (byte)30 and "Копировать" stores
            // (byte)29; any other text keeps defaultValue.
            switch (value)
            {
                case "Копировать":
                    return (byte)29;
                case "Удалить":
                    return (byte)30;
            }
            return defaultValue;
        }
    }

    //------------------------
    public class КомандаСменногоНосителяПодключение_Команда_Editor : UITypeEditor
    {
        /// <summary>
        /// Edits a bool through a two-entry list instead of a byte code.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null) return value;
            ComboBox control = new ComboBox();
            control.DropDownStyle = ComboBoxStyle.DropDownList;
            control.Items.AddRange(КомандаСменногоНосителяПодключение.списокКомманд);
            // true selects the first entry and false the second, so the order of списокКомманд
            // decides which text stands for which flag.
            control.SelectedIndex = ((bool)value) ? 0 : 1;
            service.DropDownControl(control);
            if (control.SelectedItem == null)
                return value;

            // The result is true only when the selected text is exactly "Подключить"; any other
            // entry gives false.
            return control.SelectedItem.ToString() == "Подключить";
        }
    }

    //------------------------
    public class КомандаРаботыСПеременной_Команда_Editor : КомандаEditor
    {
        protected override string[] списокКомманд
        {
            get
            {
                return КомандаРаботыСПеременной.списокКомманд;
            }
        }

        protected override int command2index(object value)
        {
            // A null value is treated as 1, the code that "Установить" maps to below.
            return КомандаРаботыСПеременной.command2index(value != null?((byte)value): (byte)1);
        }

        protected override object string2command(string value, object defaultValue)
        {
            // Each name maps to a fixed byte; for example "Временно установить" stores (byte)2,
            // and unmatched text keeps defaultValue.
            switch (value)
            {
                case "Запомнить":
                    return (byte)18;
                case "Восстановить":
                    return (byte)19;
                case "Установить":
                    return (byte)1;
                case "Временно установить":
                    return (byte)2;
            }
            return defaultValue;
        }
    }

    //------------------------
    public class КомандаКамеры_АргументEditor : UITypeEditor
    {
        /// <summary>
        /// Stores the chosen video device as its position in the server's Видеоустройства list, not
        /// as the device object.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null) return value;
            ComboBox control = new ComboBox();
            control.DropDownStyle = ComboBoxStyle.DropDownList;

            // context.Instance must be the КомандаКамеры being edited, since the device list is
            // taken from its server.
            Сервер сервер = ((КомандаКамеры)context.Instance).Сервер;
            // The read lock on SyncRoot is held only while the devices are copied into the combo,
            // so enumeration sees a stable list; the drop-down itself runs without the lock.
            using (vi.ReadLock lock_Видеоустройства =
                    vi.ReadLock.Lock(сервер.Видеоустройства.SyncRoot))
            {

            foreach (object видеоустройство in сервер.Видеоустройства)
                control.Items.Add(видеоустройство);
            }

            // A null value means index 0. An out-of-range index, e.g. 5 with three devices, leaves
            // nothing selected.
            int index = value != null ? (int)value : 0;
            if (index >= 0 && index < control.Items.Count)
                control.SelectedIndex = index;
            service.DropDownControl(control);
            // SelectedIndex is -1 when nothing was selected, and that number is returned as it is.
            return control.SelectedIndex;
        }
    }

    //------------------------
    //------------------------
    public class КомандаPTZ_ЗначениеEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null) return value;
            // A null value starts the dialog from АргументPTZ(1, 1, 1).
            АргументPTZ аргумент = value != null
                                   ? (АргументPTZ)value
                                   : new АргументPTZ(1, 1, 1);
            КоммандаPTZ_ЗначениеДиалог formValue = new КоммандаPTZ_ЗначениеДиалог();
            formValue.Позиция = аргумент.Позиция;
            formValue.Блокировка = аргумент.Блокировка;
            formValue.Приоритет = аргумент.Приоритет;
            service.DropDownControl(formValue);
            // A new argument is built from the dialog's three fields after it closes, whether or
            // not the user changed them.
            return new АргументPTZ(formValue.Позиция, formValue.Блокировка, formValue.Приоритет);
        }
    }

    //------------------------
    //------------------------
    public class КомандаGarnelio_ЗначениеEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null) return value;
            // A null value starts from a Garnelio argument with cpAUTO_EXPOSITION and value 0.
            АргументGarnelio аргумент = value != null
                                   ? (АргументGarnelio)value
                                   : new АргументGarnelio(packetParser.AVCAM_CMD.AVCAM_CMD_GARNELIO, GARNELIO_CAM_PARAMETER.cpAUTO_EXPOSITION, 0);
            КоммандаGarnelio_ЗначениеДиалог formValue = new КоммандаGarnelio_ЗначениеДиалог();
            formValue.CamParam = аргумент.camParam;
            formValue.ParamValue = аргумент.paramValue;
            service.DropDownControl(formValue);
            // The command code is reset on every edit, so the argument always carries the Garnelio
            // command whatever it held before.
            аргумент.cmd = packetParser.AVCAM_CMD.AVCAM_CMD_GARNELIO;
            // The dialog's parameter and value are written into аргумент, which is then returned.
            аргумент.camParam = formValue.CamParam;
            аргумент.paramValue = formValue.ParamValue;
            return аргумент;
        }
    }


    //------------------------
    public class КомандаАдам_АргументEditor : UITypeEditor
    {
        /// <summary>
        /// Holds the control built by the current EditValue call so comboBox1_SelectedIndexChanged
        /// can reach both combos; it is replaced on each edit.
        /// </summary>
        ДваComboBoxа control;
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null) return value;
            // The argument pairs a controller address with a pin index; null means (0, 0).
            КомандаАдам.АргументStruct аргумент = value != null
                                                 ? (КомандаАдам.АргументStruct)value
                                                 : new КомандаАдам.АргументStruct(0, 0);
            control = CreateControl(context, аргумент);
            // CreateControl returns null when the server has no IODevices, and the value is then
            // kept.
            if (control == null) return value;
            service.DropDownControl(control);
            // The handler added in CreateControl is removed after the drop-down closes, so the
            // finished control no longer calls into this editor.
            control.comboBox1.SelectedIndexChanged -= new EventHandler(comboBox1_SelectedIndexChanged);
            Адам адам = (Адам)control.comboBox1.SelectedItem;
            // The address comes from the chosen Адам, or 0 if none is chosen. The pin is
            // comboBox2's position, -1 when nothing is selected.
            return new КомандаАдам.АргументStruct(адам != null ? адам.Адрес : 0, control.comboBox2.SelectedIndex);
        }

        private ДваComboBoxа CreateControl(ITypeDescriptorContext context, КомандаАдам.АргументStruct аргумент)
        {
            IODevices IODevices = ((КомандаАдам)context.Instance).Сервер.IODevices;
            if (IODevices == null) return null;
            ДваComboBoxа result = new ДваComboBoxа();
            // Only controllers of type Адам are listed, so other controller kinds cannot be
            // picked.
            List<Адам> списокАдамов = IODevices.Контроллёры.OfType<Адам>().ToList();
            result.comboBox1.DataSource = списокАдамов;
            // The stored address indexes Контроллёры. If that entry is not an Адам, `as` gives
            // null and the first Адам in the list is preselected instead.
            Адам адам1 = IODevices.Контроллёры[аргумент.адрес] as Адам;
            if (адам1 != null)
            {
                result.comboBox1.SelectedItem = адам1;
                if (адам1.OutPins != null)
                {
                    // The pins are copied into an ArrayList for binding, and the stored pin index
                    // picks the preselected one.
                    result.comboBox2.DataSource = new ArrayList(адам1.OutPins);
                    result.comboBox2.SelectedItem = адам1.OutPins[аргумент.pin];
                }
            }
            else if (списокАдамов.Count>0)
            {
                result.comboBox1.SelectedItem = списокАдамов[0];
                IPins outPins = списокАдамов[0].OutPins;
                if (outPins != null)
                {
                    result.comboBox2.DataSource = new ArrayList(outPins);
                }
            }
            // The handler is attached last, so the DataSource and SelectedItem assignments above
            // do not reload the pin list.
            result.comboBox1.SelectedIndexChanged += new EventHandler(comboBox1_SelectedIndexChanged);
            return result;
        }

        /// <summary>
        /// When the user picks another Адам, its OutPins replace the pin list, and a controller
        /// without pins clears it.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (control.comboBox1.SelectedItem == null) return;
            Адам элементаУправления = (Адам)control.comboBox1.SelectedItem;
            control.comboBox2.DataSource = элементаУправления.OutPins != null ? new ArrayList(элементаУправления.OutPins) : null;
        }

    }

    //------------------------
    public class КомандаАдам_ЗначениеEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null) return value;
            
            // A null value means false, so "Разомкнуть" is shown.
            Boolean closePin = value != null ? (bool)value : false;
            ComboBox control = new ComboBox();
            control.DropDownStyle = ComboBoxStyle.DropDownList;
            control.Items.Add("Замкнуть");
            control.Items.Add("Разомкнуть");
            control.SelectedIndex = closePin ? 0 : 1;
            service.DropDownControl(control);
            // Index 0 ("Замкнуть") gives true; any other index, including -1, gives false.
            return (control.SelectedIndex == 0);
        }

    }

    //------------------------------------------------------------------
    public class КомандаВэрс_АргументEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null) return value;
            // A null value starts from address 0 and mask 0.
            КомандаВэрс.АргументStruct аргумент =
                value != null
                  ? (КомандаВэрс.АргументStruct)value
                  : new КомандаВэрс.АргументStruct(0, 0);
            КомандаВЭРС_АргументДиалог control = CreateControl(context, аргумент);
            if (control == null) return value;
            service.DropDownControl(control);
            // If the dialog ends with no Вэрс chosen, the old argument is kept.
            if (control.Вэрс == null)
                return value;
            // The result combines the chosen controller's address with the loop mask from the
            // dialog.
            return new КомандаВэрс.АргументStruct(control.Вэрс.Адрес, control.МаскаШлейфов);
        }

        private КомандаВЭРС_АргументДиалог CreateControl(ITypeDescriptorContext context, КомандаВэрс.АргументStruct аргумент)
        {
            IODevices IODevices = ((КомандаВэрс)context.Instance).Сервер.IODevices;
            if (IODevices == null) return null;
            ArrayList списокВэрсов = new ArrayList();
            // Only controllers of type Вэрс are offered. The initial choice is looked up by the
            // stored address and is null when that entry is not a Вэрс.
            foreach (Контроллёр контроллёр in IODevices.Контроллёры)
                if (контроллёр is Вэрс) списокВэрсов.Add(контроллёр);
            return new КомандаВЭРС_АргументДиалог() { СписокВэрсов = списокВэрсов, Вэрс = IODevices.Контроллёры[аргумент.адрес] as Вэрс, МаскаШлейфов = аргумент.маскаШлейфов };
        }

    }

    //------------------------
    public class КомандаВэрс_ЗначениеEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null) return value;
            
            // A null value means false, so "Снять с дежурства" is shown first.
            Boolean setWatch = value != null ? (bool)value : false;
            ComboBox control = new ComboBox();
            control.DropDownStyle = ComboBoxStyle.DropDownList;
            control.Items.Add("Поставить на дежурство");
            control.Items.Add("Снять с дежурства");
            control.SelectedIndex = setWatch ? 0 : 1;
            service.DropDownControl(control);
            // With nothing selected this returns false rather than the original value.
            if (control.SelectedItem == null)
                return false;
            return (control.SelectedItem.ToString() == "Поставить на дежурство");
        }

    }

    //------------------------
    public class КомандаРаботыСПеременной_ЗначениеEditor : UITypeEditor
    {
        /// <summary>
        /// Full type name used to keep only EditorAttributes whose base type is UITypeEditor.
        /// </summary>
        static string baseType = typeof(UITypeEditor).ToString();

        /// <summary>
        /// Scans a property's EditorAttributes, inherited ones included, and builds each matching
        /// editor through its parameterless constructor. When several match, the last one built is
        /// returned; with none, the result is null.
        /// </summary>
        private UITypeEditor Imp(PropertyInfo propInfo)
        {
            UITypeEditor editor = null;
            foreach (EditorAttribute ea in
                      (EditorAttribute[])propInfo.GetCustomAttributes(typeof(EditorAttribute), true))
            {
                if (!ea.EditorBaseTypeName.StartsWith(baseType)) continue;
                // The editor type is resolved from the attribute's type name with Type.GetType.
                ConstructorInfo ci = Type.GetType(ea.EditorTypeName).
                         GetConstructor(new Type[] { });
                if (ci == null)
                    continue;
                editor = (UITypeEditor)ci.Invoke(null);
            }
            return editor;
        }

        /// <summary>
        /// Edits the setting's inner value in place: it finds the editor of the target property,
        /// runs it on the current value, writes the result back into объектНастройки, and returns
        /// the same object.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Nothing is edited for a null value or for an ИнвалидныйОбъектНастройки.
            if (value == null || value is ИнвалидныйОбъектНастройки)
                return value;
            КомандаРаботыСПеременной команда = (КомандаРаботыСПеременной)context.Instance;
            // For command codes 18 and 19 ("Запомнить" and "Восстановить" in the command editor
            // above) the value is returned untouched.
            if (команда.Команда == 18
                 || команда.Команда == 19)
                return value;
            ОбъектНастройки объектНастройки = (ОбъектНастройки)value;
            ITypeDescriptorContext context2;
            UITypeEditor editor = getEditor(объектНастройки.Instance, объектНастройки.PropertyName, out context2);
            if (editor == null)
                return value;
            // The nested editor gets context2, so it sees the target instance and property instead
            // of this command.
            объектНастройки.Value = editor.EditValue(context2, provider, объектНастройки.Value);
            return value;
        }

        /// <summary>
        /// Finds the target property through TypeDescriptor and prefers its own UITypeEditor.
        /// Otherwise it wraps the property's converter in a StandardValuesEditor when the converter
        /// offers standard values. It returns null, and _context stays null, when the property
        /// cannot be found.
        /// </summary>
        private UITypeEditor getEditor(object instance, string propertyName, out ITypeDescriptorContext _context)
        {
            _context = null;
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(instance);
            if (props == null)
                return null;
            PropertyDescriptor pd = props.Find(propertyName, false);
            if (pd == null)
                return null;
            // The context is created before the converter is queried, so
            // GetStandardValuesSupported below sees the target instance and property.
            _context = new TypeDescriptorContext(instance, pd, null);
            UITypeEditor editor = (UITypeEditor)pd.GetEditor(typeof(UITypeEditor));
            if (editor == null)
            {
                TypeConverter converter = pd.Converter;
                if (converter == null) return null;
                // A converter that implements IConvertorСПравилами has ОтменитьПравила called on
                // it before its standard values are used.
                if (converter is IConvertorСПравилами)
                    ((IConvertorСПравилами)converter).ОтменитьПравила();
                // The exact type is compared, so only a plain EnumConverter is replaced by
                // myEnumConverter for the property's type; subclasses are kept.
                if (converter.GetType() == typeof(EnumConverter))
                    converter = new myEnumConverter(pd.PropertyType);
                // Without standard values there is nothing to list, so null is returned and the
                // caller keeps the value.
                if (!converter.GetStandardValuesSupported(_context)) return null;
                editor = new StandardValuesEditor(converter);
            }
            return editor;
        }
    }

    //------------------------
    public class КомандаРаботыСПеременной_АргументEditor : UITypeEditor
    {
        /// <summary>
        /// Lets the user pick which setting object of the command's server the variable command
        /// targets, through Видеовход_АргументДиалог.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            // Without the service, the base UITypeEditor handling is used.
            if (service == null) return base.EditValue(context, provider, value);
            Сервер сервер = ((КомандаРаботыСПеременной)context.Instance).Сервер;

            ОбъектНастройки объектНастройки = (ОбъектНастройки)value;
            Видеовход_АргументДиалог control = new Видеовход_АргументДиалог(сервер);
            control.Value = объектНастройки;
            service.DropDownControl(control);

            ОбъектНастройки result = control.Value;

            // If the dialog ends with no setting object, the old one is kept.
            if (result == null)
                return value;

            // When the new object has the same type as the old one, the old stored Value is copied
            // into it, so switching between objects of one kind keeps the value already entered.
            if (объектНастройки != null && объектНастройки.GetType() == result.GetType())
                result.Value = объектНастройки.Value;

            return result;
        }

    }

    //------------------------
    public abstract class МаркерEditorBase : UITypeEditor
    {

        /// <summary>
        /// Base for drop-down editors that choose an object from a tree of servers. Subclasses
        /// filter nodes, colour them and show the result through the virtual hooks below, and
        /// CreateTree wires all the selection and expansion handlers.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            vi.МаркерИсточника маркер = e.Value as vi.МаркерИсточника;
            // The ImageList comes from the context's service provider, and painting is skipped
            // when it or the marker is missing.
            ImageList imageList = (ImageList)e.Context.GetService(typeof(ImageList));
            if (маркер == null || imageList == null)
                return;
            // The icon is chosen by the marker's type through ИнспекторОбъектов.
            Image icon = imageList.Images[ИнспекторОбъектов.получитьИконкуПоТипу(маркер.Тип)];
            e.Graphics.DrawImageUnscaled(icon, e.Bounds);
        }

        #region marker tree

        protected static TreeViewWithDecorators new_TreeView(ImageList imageList)
        {
            TreeViewWithDecorators treeView = new TreeViewWithDecorators();
            // Each tree gets its own Decorator, which keeps a draw helper sized to the tree's item
            // height.
            Decorator decorator = new Decorator(treeView, imageList);
            treeView.DecorateNode += new TreeViewWithDecorators.DrawNodeHandler(decorator.tree_DecorateNode);
            return treeView;
        }

        private class Decorator
        {
            DecoratorsDrawHelper decoratorsDrawHelper;
            public Decorator(TreeViewWithDecorators tree, ImageList imageList)
            {
                decoratorsDrawHelper = new DecoratorsDrawHelper(imageList, tree.ItemHeight);
            }
            public void tree_DecorateNode(TreeNode node, Graphics g)
            {
                // Nodes with a null Tag, such as the "[нет]" node, are drawn without decorators.
                if (node == null)
                    return;
                 IОбъектВДереве объект = (IОбъектВДереве)node.Tag;
                 if (объект != null) объект.Декораторы.Draw(node, g, decoratorsDrawHelper);
            }
        }
        #endregion

        /// <summary>
        /// Shared state: result holds the object last accepted by tree_AfterSelect, and CreateTree
        /// uses it to preselect a node.
        /// </summary>
        protected IWindowsFormsEditorService service;
        protected IОбъектВДереве result;
        protected TreeViewWithDecorators tree;

        /// <summary>
        /// Only objects that pass можемВыбратьОбъект become the result, and SetTextResult lets the
        /// subclass show it.
        /// </summary>
        protected void tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeView tree = (TreeView)sender;
            TreeNode node = tree.SelectedNode;
            if (node == null)
                return;
            IОбъектВДереве объект = (IОбъектВДереве)node.Tag;
            if (!можемВыбратьОбъект(объект))
                return;
            result = объект;
            SetTextResult();
        }

        /// <summary>
        /// Cancels selection of nodes that cannot be chosen, so clicking a container does not move
        /// the highlight onto it.
        /// </summary>
        protected void tree_BeforeSelect_отменаВыделения(object sender, TreeViewCancelEventArgs e)
        {
            TreeView tree = (TreeView)sender;
            TreeNode node = e.Node;
            if (!можемВыбратьОбъект((IОбъектВДереве)node.Tag))
                e.Cancel = true;
        }

        /// <summary>
        /// Clicking an unselectable collapsed node that has children expands it instead;
        /// SelectedNode is cleared first so tree_AfterExpand can restore the highlight.
        /// </summary>
        protected void tree_BeforeSelect_Toggle(object sender, TreeViewCancelEventArgs e)
        {
            TreeView tree = (TreeView)sender;
            TreeNode node = e.Node;
            if (!можемВыбратьОбъект((IОбъектВДереве)node.Tag) && node.Nodes.Count > 0 && !node.IsExpanded)
            {
                tree.SelectedNode = null;
                node.Expand();
            }
        }

        /// <summary>
        /// After an expansion, if nothing is selected, the node holding the current result is
        /// reselected.
        /// </summary>
        protected void tree_AfterExpand(object sender, TreeViewEventArgs e)
        {
            TreeView tree = (TreeView)sender;
            if (tree.SelectedNode == null)
                tree.SelectedNode = найтиTreeNodeСОбъектом(tree.Nodes, result);
        }

        /// <summary>
        /// The toggle handler is detached while a node collapses, so a selection change caused by
        /// the collapse does not expand the node again; tree_AfterCollapse reattaches it.
        /// </summary>
        protected void tree_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            TreeView tree = (TreeView)sender;
            tree.BeforeSelect -= new TreeViewCancelEventHandler(tree_BeforeSelect_Toggle);
            if (!можемВыбратьОбъект((IОбъектВДереве)e.Node.Tag))
                tree.SelectedNode = null;
        }

        protected void tree_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            TreeView tree = (TreeView)sender;
            tree.BeforeSelect += new TreeViewCancelEventHandler(tree_BeforeSelect_Toggle);
        }

        /// <summary>
        /// Hook for subclasses to show the chosen object; it does nothing here.
        /// </summary>
        protected virtual void SetTextResult()
        {
        }

        /// <summary>
        /// Hook deciding which nodes may become the result; by default all can.
        /// </summary>
        protected virtual bool можемВыбратьОбъект(IОбъектВДереве источник)
        {
            return true;
        }

        /// <summary>
        /// Hook deciding which objects enter the tree; a rejected object also hides its whole
        /// subtree.
        /// </summary>
        protected virtual bool можемДобавитьОбъект(IОбъектВДереве объект)
        {
            return true;
        }

        protected virtual Color выбратьЦвет(IОбъектВДереве объект, Color defaultColor)
        {
            return defaultColor;
        }

        /// <summary>
        /// Adds a node for the object and recurses into it when it is IEnumerable, casting each
        /// element to IОбъектВДереве. It reads tree.ForeColor, so the tree field must already be
        /// set.
        /// </summary>
        protected void добавитьОбъект(TreeNodeCollection nodes, IОбъектВДереве объект)
        {
            if (!можемДобавитьОбъект(объект))
                return;
            TreeNode node = new TreeNode();
            node.Text = объект.ToString();
            node.ImageIndex = объект.Отображение;
            node.SelectedImageIndex = объект.Отображение;
            node.ForeColor = выбратьЦвет(объект, tree.ForeColor);
            node.Tag = объект;
            nodes.Add(node);
            if (объект is IEnumerable)
                foreach (IОбъектВДереве o in (IEnumerable)объект)
                    добавитьОбъект(node.Nodes, o);
        }

        /// <summary>
        /// Depth-first search by reference. A null объект matches the first node whose Tag is null,
        /// which is the "[нет]" node when one was added.
        /// </summary>
        protected static TreeNode найтиTreeNodeСОбъектом(TreeNodeCollection nodes, IОбъектВДереве объект)
        {
            foreach (TreeNode node in nodes)
            {
                if (объект == (IОбъектВДереве)node.Tag)
                    return node;
                if (node.Nodes.Count != 0)
                {
                    TreeNode res = найтиTreeNodeСОбъектом(node.Nodes, объект);
                    if (res != null)
                        return res;
                }
            }
            return null;
        }

        /// <summary>
        /// When true, CreateTree puts a "[нет]" node with a null Tag first, so the user can choose
        /// nothing.
        /// </summary>
        protected virtual bool добавлятьНичего
        {
            get { return false; }
        }

        /// <summary>
        /// Builds the tree with Подключаемые servers before Подключённые ones and preselects the
        /// node for result. The event handlers are attached only afterwards, so filling the tree
        /// and setting the initial selection fire none of them.
        /// </summary>
        protected void CreateTree(ImageList imageList, ДиспетчерСерверов диспетчерСерверов)
        {
            // The field is assigned before any node is added because добавитьОбъект reads its
            // ForeColor.
            tree = new_TreeView(imageList);
            if (добавлятьНичего)
            {
                TreeNode noneNode = new TreeNode("[нет]", 47, 47);
                noneNode.Tag = null;
                tree.Nodes.Add(noneNode);
            }
            foreach (IОбъектВДереве объект in диспетчерСерверов.Подключаемые.OfType<IОбъектВДереве>())
                добавитьОбъект(tree.Nodes, объект);
            foreach (IОбъектВДереве объект in диспетчерСерверов.Подключённые.OfType<IОбъектВДереве>())
                добавитьОбъект(tree.Nodes, объект);

            tree.SelectedNode = найтиTreeNodeСОбъектом(tree.Nodes, result);
            tree.ImageList = imageList;
            tree.AfterSelect += new TreeViewEventHandler(tree_AfterSelect);
            tree.BeforeSelect += new TreeViewCancelEventHandler(tree_BeforeSelect_отменаВыделения);
            tree.BeforeSelect += new TreeViewCancelEventHandler(tree_BeforeSelect_Toggle);
            tree.BeforeCollapse += new TreeViewCancelEventHandler(tree_BeforeCollapse);
            tree.AfterCollapse += new TreeViewEventHandler(tree_AfterCollapse);
            tree.AfterExpand += new TreeViewEventHandler(tree_AfterExpand);
        }


    }

    //------------------------
    public class КомандаСменногоНосителяЗаписи_ЗначениеEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null)
                return value;
            КомандаСменногоНосителяЗаписи_Диалог control = new КомандаСменногоНосителяЗаписи_Диалог();
            // The value must be a TimeInterval, and whatever the dialog holds after closing is
            // returned.
            control.Value = (TimeInterval)value;
            service.DropDownControl(control);
            return control.Value;
        }

    }

    //------------------------
}
