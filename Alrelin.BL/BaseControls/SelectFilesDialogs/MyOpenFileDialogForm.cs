using System.Windows.Forms;
using Alrelin.BL.BaseControls.ListViews.EditorControls;

namespace Alrelin.BL.BaseControls.SelectFilesDialogs
{
    /// <summary>
    /// Window of the file dialogs for the grid's file editor: an image dialog or a wav dialog,
    /// opened at the old file. The dialog's OK/Cancel close the window with that result.
    /// </summary>
    public class MyOpenFileDialogForm : Form
    {
        private readonly MyOpenFileDialog _dialog;

        public MyOpenFileDialogForm(FileBrowseEditorControl.FileType fileType, string oldFile)
        {
            if (fileType == FileBrowseEditorControl.FileType.Wav)
                _dialog = new MyOpenWavDialog();
            else
                _dialog = new OpenImageFileDialog();
            if (!string.IsNullOrEmpty(oldFile))
                _dialog.FileName = oldFile;

            Text = fileType == FileBrowseEditorControl.FileType.Wav ? "Выбор звукового файла" : "Выбор изображения";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = _dialog.Size;
            _dialog.Dock = DockStyle.Fill;
            Controls.Add(_dialog);
            _dialog.CloseNeeded += () =>
            {
                DialogResult = _dialog.DlgResult;
                Close();
            };
        }

        /// <summary>The chosen file (set when OK closed the dialog).</summary>
        public string FileName
        {
            get { return _dialog.FileName; }
        }
    }
}
