using System.Windows.Forms.Design;
using Alrelin.BL.BaseControls.ListViews.EditorControls;


namespace Alrelin.BL.BaseControls.ListViews.Editors.AutoOwnersEditors
{
    /// <summary>
    /// Атрибут(Базовый атрибут без выпадающего списка), для дополнительного файла изображения автомобиля
    /// </summary>
    public class UIAdditionalImageEditor : UIDropDownBaseEditor
    {
        /// <summary>
        /// Any chosen file name is accepted without the extension check used for sound files.
        /// </summary>
        protected override void Edit(ref object value, object instance, IWindowsFormsEditorService svc)
        {
            // попробовать редактировать
            using (FileBrowseEditorControl cic = new FileBrowseEditorControl(FileBrowseEditorControl.FileType.Image, (string)value))
            {
                // вызвать редактор на выбор
                svc.DropDownControl(cic);

                // обработать результат
                value = cic.FileName;
            }
        }
    }
}
