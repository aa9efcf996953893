using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;

namespace Alrelin.AppFramework.BaseControls.ListViews.ListViewEx
{
    public class StandardValuesEditor : UITypeEditor
    {

        #region Membres

        //Type convertor of the usertype
        TypeConverter convertor;

        #endregion

        #region Constructeur

        /// <summary>
        /// Create a enhanced cell edit using a TypeConvertor to extract a list 
        /// to fill the combobox editor.
        /// </summary>
        /// <param name="convertor">TypeConverter of the type used for this editor.</param>
        public StandardValuesEditor(TypeConverter convertor)
        {
            this.convertor = convertor;
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Gets the editor style used by the EditValue method.
        /// </summary>
        /// <returns>A combobox control use to edit the value.</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Edits the specified object's value using the editor style 
        /// indicated by the GetEditStyle method.
        /// </summary>
        /// <returns>Value selected in the combobox.</returns>
        public override object EditValue(ITypeDescriptorContext context,
                                         IServiceProvider provider,
                                         object value)
        {
            IWindowsFormsEditorService service = 
                (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            // Without the editor service no drop-down can be shown, so the value is kept.
            if (service == null)
            {
                return value;
            }
            
            // Define the combobox to use to edit the value.
            ComboBox combo = new ComboBox();
            // DropDownList stops free text, so any selection is always one of the listed items.
            combo.DropDownStyle = ComboBoxStyle.DropDownList;

            // Obtains the standard values from the type convertor.
            ICollection values = convertor.GetStandardValues(context);

            if (values == null || values.Count == 0)
            {
                return value;
            }

            // Copied into a list because ICollection has no indexer; this order must stay the same
            // as the combo items.
            ArrayList valuesL = new ArrayList(values);
            foreach (object objValue in valuesL)
                combo.Items.Add(convertor.ConvertTo(
                    context,
                    CultureInfo.CurrentCulture,
                    objValue,
                    typeof(string)));

            // Selection is matched by display string, so a value whose string is not in the list
            // leaves nothing selected.
            combo.SelectedItem = convertor.ConvertTo(
                context,
                CultureInfo.CurrentCulture,
                value,
                typeof(string));

            // Display the drop-down
            service.DropDownControl(combo);

            // Return the selectedValue
            if (combo.SelectedIndex < 0)
            {
                return value;
            }
            
            // Combo items were added in the same order as valuesL, so the selected index maps back
            // to the typed standard value rather than its display string.
            return valuesL[combo.SelectedIndex];
        }
        #endregion
    }
}
