/*
 * Picks a WAV signal file through a browse control and stores its path lower-cased. The value
 * becomes null when the chosen path does not contain ".wav".
 */
using System.Windows.Forms.Design;
using Alrelin.BL.BaseControls.ListViews.EditorControls;


namespace Alrelin.BL.BaseControls.ListViews.Editors.GroupEditors
{
    /// <summary>
    /// Атрибут(Базовый атрибут без выпадающего списка), для выбора файла w.a.v. сигнала. Используется для визуализации и валидации
    /// </summary>
    public class BleepFileEditor : UIDropDownBaseEditor
    {
        #region UIDropDownBaseEditor

        protected override void Edit(ref object value, object instance, IWindowsFormsEditorService svc)
        {
            using (FileBrowseEditorControl fileBrowseEditorControl = new FileBrowseEditorControl(FileBrowseEditorControl.FileType.Wav, (string)value))
            {
                svc.DropDownControl(fileBrowseEditorControl);

                string fn = fileBrowseEditorControl.FileName.ToLower();
                // The test is a substring match on the lowered path, so C:\Sig.WAV is kept as
                // c:\sig.wav while sig.mp3 becomes null.
                if (fn.IndexOf(".wav") == -1)
                    fn = null;

                value = fn;
            }
        }

        #endregion
    }
}
