/*
 * Edits a boolean save-image flag by offering YES and NO in a combo box and mapping the chosen
 * text back to true or false.
 */
using System.Windows.Forms.Design;
using Alrelin.BL.BaseControls.ListViews.EditorControls;


namespace Alrelin.BL.BaseControls.ListViews.Editors.GroupEditors
{
    /// <summary>
    /// Атрибут(Параметр доступа), для записи файла изображения автомобиля
    /// </summary>
    public class SaveImageEditor : UIDropDownBaseEditor
    {
        #region Константы.
        private const string YES = "Да";
        private const string NO = "Нет";
        #endregion

        readonly string[] _str = { YES, NO };

        #region UIDropDownBaseEditor

        protected override void Edit(ref object value, object instance, IWindowsFormsEditorService svc)
        {
            // true opens on YES and false on NO. Afterwards only the exact text YES yields true,
            // so any other text becomes false.
            string v = (bool)value ? YES : NO;
            // попробовать редактировать
            using (ComboBoxEditorControl cic = new ComboBoxEditorControl(_str, null, v, false))
            {
                // вызвать редактор на выбор
                svc.DropDownControl(cic);
                // обработать результат
                value = (cic.ComboBoxText == YES);
            }
        }

        #endregion
    }
}
