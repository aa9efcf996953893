using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Alrelin.BL.BaseControls.ListViews.Editors
{
    /// <summary>
    /// Base of the property-grid editors that open a drop-down: it finds the grid's editor service
    /// and hands the value, the edited object and the service to Edit.
    /// </summary>
    public abstract class UIDropDownBaseEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService svc = provider == null ? null
                : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (svc == null)
                return value;
            Edit(ref value, context == null ? null : context.Instance, svc);
            return value;
        }

        protected abstract void Edit(ref object value, object instance, IWindowsFormsEditorService svc);
    }
}
