/*
 * Edits a car's registration number in a drop-down and accepts it only if
 * CarDescription.IsNumberFull passes and DBCorrector finds no duplicate. On a new entry, an
 * incomplete number is logged, shown to the user and aborted with EntryCorryptException. Otherwise
 * an incomplete or duplicate number only produces a warning and leaves the value unchanged.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Alrelin.BL.BD;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BaseControls.ListViews.EditorControls;
using Alrelin.Extentions.Loging;


namespace Alrelin.BL.BaseControls.ListViews.Editors.AutoOwnersEditors
{
    /// <summary>
    /// Атрибут(Базовый атрибут без выпадающего списка), для номера автомобиля
    /// </summary>
    public class UICarNoEditor : UIBaseAutoOwnerEditor
    {
        #region Base

        protected override void Edit(ref object value, AutoOwner owner, IWindowsFormsEditorService svc)
        {
            // попробовать редактировать
            using (CarNo_OwnerEditorControl cic = new CarNo_OwnerEditorControl((string)value))
            {
                // вызвать редактор на выбор
                svc.DropDownControl(cic);

                string message;
                // Completeness is checked first, so the duplicate lookup runs only for full
                // numbers.
                if (CarDescription.IsNumberFull(cic.CarNo) == false)
                {
                    // номер некоректен
                    if (DBCorrector.IsNewEntry)
                    {
                        Log.AddString("Номер некоректен");
                        MessageBox.Show("Номер некоректен");
                        // The exception leaves Edit before value is assigned, so no number is
                        // written here.
                        throw new AppFramework.Core.Exeptions.EntryCorryptException();
                    }
                    message = "Номер не корректен";
                }
                else
                {
                    // проверить корректность данных
                    if (BD.DBCorrector.IsCarNoDupl(cic.CarNo))
                        message = "Такой номер уже существует";
                    else
                        message = null;
                }

                // A non-null message means the number was rejected for one of the two reasons
                // above.
                if (message != null)
                {
                    MessageBox.Show(message, "Domination АВТО Сервер",
                                          MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Returning here leaves value as it was passed in, so the property keeps its
                    // previous number.
                    return;
                }

                // обработать результат
                value = cic.CarNo;
            }
        }
        #endregion
    }
}
