/*
 * Edits a car colour through a combo box fed by two lists: predefined colours from
 * CarOwnersRequester.RegColors and user-added colours from DBPreHelper. The text the user leaves
 * in the box becomes the value. If that text is in neither list, it is passed to AddColor so it
 * joins the user list.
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
    public class UICarColorEditor : UIBaseAutoOwnerEditor
    {
        #region Base

        protected override void Edit(ref object value, AutoOwner owner, IWindowsFormsEditorService svc)
        {
            // попробовать редактировать
            using (BaseComboBoxString_EditorControl cic = new BaseComboBoxString_EditorControl((string)value, false))
            {
                // Both arrays are fetched before the drop-down opens and reused afterwards to
                // decide whether the chosen colour is new.
                string[] predefinedData = CarOwnersRequester.RegColors(), myString = DBPreHelper.Instance.GetColors();
                cic.SetComboStrings(predefinedData, myString);
                // вызвать редактор на выбор
                svc.DropDownControl(cic);
                // обработать результат
                string valueStr = cic.UserText;
                // The value is assigned before the membership checks, so the early returns below
                // still keep the user's text.
                value = valueStr;

                // A null list is skipped rather than matched; for example, with predefined {"X"}
                // and a null user list, choosing "Y" falls through to AddColor("Y").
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
                DBPreHelper.Instance.AddColor(valueStr);
            }
        }
        #endregion
    }
}
