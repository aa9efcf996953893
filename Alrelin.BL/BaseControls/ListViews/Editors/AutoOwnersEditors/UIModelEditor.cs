/*
 * Edits a car model whose choices depend on the owner's make (Mark). With no make, the combo box
 * is put into non-editing mode and no lists are loaded. Otherwise the predefined and user-added
 * models for that make fill it. The chosen text becomes the value, and text found in neither list
 * is saved with AddModel under the current make.
 */
using System.Windows.Forms.Design;
using System.Windows.Forms;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.BD;
using Alrelin.BL.BaseControls.ListViews.EditorControls;


namespace Alrelin.BL.BaseControls.ListViews.Editors.AutoOwnersEditors
{
    /// <summary>
    /// Атрибут(Расширение выпадающего списка)
    /// </summary>
    public class UIModelEditor : UIBaseAutoOwnerEditor
    {
        #region Base

        protected override void Edit(ref object value, AutoOwner owner, IWindowsFormsEditorService svc)
        {
            // The make is read once up front, so the lookups and the final AddModel use the same
            // value.
            string mark = owner.Mark;

            // попробовать редактировать
            using (BaseComboBoxString_EditorControl cic = new BaseComboBoxString_EditorControl((string)value, true))
            {
                string[] predefinedData, myString;
                if (string.IsNullOrEmpty(mark))
                {
                    // With both lists null, both membership checks below are skipped, so any text
                    // left in the box goes to AddModel with the null or empty make.
                    predefinedData = null;
                    myString = null;
                    cic.SetNotEditingMode();
                }
                else
                {
                    predefinedData = CarOwnersRequester.RegModels(mark);
                    myString = DBPreHelper.Instance.GetModel(mark);

                    cic.SetComboStrings(predefinedData, myString);
                }

                // вызвать редактор на выбор
                svc.DropDownControl(cic);
                // обработать результат
                string valueStr = cic.UserText;
                value = valueStr;

                if (predefinedData != null)
                {
                    foreach (string s in predefinedData)
                        if (s == valueStr)
                            return;
                }
                if (myString != null)
                {
                    foreach (string s in myString)
                        if (s == valueStr)
                            return;
                }

                // если такая не была, пробуем записать
                DBPreHelper.Instance.AddModel(valueStr, mark);
            }
        }

        #endregion
    }
}
