/*
 * Edits a car make through a combo box that combines predefined makes from
 * CarOwnersRequester.RegMarks with user-added makes from DBPreHelper. The text left in the box
 * becomes the value. Text found in neither list is handed to AddMark so it joins the user list.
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
    public class UIMarkEditor : UIBaseAutoOwnerEditor
    {
        #region Base

        protected override void Edit(ref object value, AutoOwner owner, IWindowsFormsEditorService svc)
        {
            // попробовать редактировать
            using (BaseComboBoxString_EditorControl cic = new BaseComboBoxString_EditorControl((string)value, true))
            {
                // Both arrays are kept after filling the combo box, because the same arrays decide
                // afterwards whether the chosen make is new.
                string[] predefinedData = CarOwnersRequester.RegMarks(), myString = DBPreHelper.Instance.GetMark();
                cic.SetComboStrings(predefinedData, myString);

                // вызвать редактор на выбор
                svc.DropDownControl(cic);
                // обработать результат
                string valueStr = cic.UserText;
                value = valueStr;

                // A null list counts as having no entries; for example, with predefined {"X"} and
                // a null user list, choosing "Y" reaches AddMark("Y").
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
                DBPreHelper.Instance.AddMark(valueStr);
            }
        }

        #endregion
    }
}
