/*
 * Two modal dialogs export the owners' cars to a JSON file or import them from one, and both use
 * one layout: a path box, a browse button, OK and Cancel. The base class builds that layout. A
 * subclass supplies the kind of file dialog that browse opens and the Run step that OK performs on
 * the chosen path. If Run throws, its message is shown and the dialog stays open so the operator
 * can pick another file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Alrelin.AppFramework;
using Alrelin.BL.BD;
using Alrelin.BL.BD.AutoOwners;
using Alrelin.BL.BD.Requests;
using Newtonsoft.Json;

namespace Alrelin.Auto.Controls.Lists
{
    /// <summary>
    /// A file chosen by the operator for the owners' cars (Json.NET, the form AutoOwner is marked for).
    /// </summary>
    public abstract class CarFileDialogBase : Form
    {
        protected readonly TextBox textBoxFile;

        protected CarFileDialogBase(string caption)
        {
            var label = new Label { Text = "Файл:", Location = new Point(8, 12), Size = new Size(48, 16) };
            textBoxFile = new TextBox { Location = new Point(56, 8), Size = new Size(288, 20) };
            var browse = new Button { Text = "...", Location = new Point(348, 7), Size = new Size(28, 22) };
            browse.Click += delegate
            {
                // A new dialog is created on each click and disposed when it closes; the filter is
                // set here, so both subclasses offer the same file types.
                using (FileDialog fd = CreateFileDialog())
                {
                    fd.Filter = "Автомобили (*.json)|*.json|Все файлы (*.*)|*.*";
                    if (fd.ShowDialog(this) == DialogResult.OK)
                        textBoxFile.Text = fd.FileName;
                }
            };
            var ok = new Button { Text = "OK", Location = new Point(220, 40) };
            var cancel = new Button { Text = "Отмена", Location = new Point(300, 40), DialogResult = DialogResult.Cancel };
            ok.Click += delegate
            {
                // An empty path does nothing and keeps the dialog open.
                if (textBoxFile.Text.Length == 0)
                    return;
                try
                {
                    Run(textBoxFile.Text);
                    // Reached only when Run returned without an exception.
                    DialogResult = DialogResult.OK;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, App.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
            Controls.AddRange(new Control[] { label, textBoxFile, browse, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(384, 72);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = caption;
        }

        /// <summary>
        /// Lets the caller put a path in the box before showing the dialog and read back the one
        /// used.
        /// </summary>
        public string FileName
        {
            get { return textBoxFile.Text; }
            set { textBoxFile.Text = value; }
        }

        protected abstract FileDialog CreateFileDialog();

        protected abstract void Run(string fileName);
    }

    /// <summary>Writes the owners' cars to a file.</summary>
    public class CarExportDialog : CarFileDialogBase
    {
        private readonly AutoOwner[] _owners;

        public CarExportDialog(AutoOwner[] owners) : base("Экспорт автомобилей")
        {
            // A null list is stored as an empty one, so the export writes "[]" rather than "null".
            _owners = owners ?? new AutoOwner[0];
        }

        protected override FileDialog CreateFileDialog() { return new SaveFileDialog(); }

        protected override void Run(string fileName)
        {
            File.WriteAllText(fileName, JsonConvert.SerializeObject(_owners, Formatting.Indented), Encoding.UTF8);
        }
    }

    /// <summary>Adds the cars of a file to the owners in the database (a plate there already is rewritten).</summary>
    public class CarImportDialog : CarFileDialogBase
    {
        public CarImportDialog() : base("Импорт автомобилей")
        {
        }

        protected override FileDialog CreateFileDialog() { return new OpenFileDialog(); }

        protected override void Run(string fileName)
        {
            // The file is read as UTF-8, the same encoding the export writes.
            AutoOwner[] owners = JsonConvert.DeserializeObject<AutoOwner[]>(File.ReadAllText(fileName, Encoding.UTF8));
            // A file whose JSON is just null gives a null array, and nothing is imported.
            if (owners == null)
                return;
            // Null entries and owners that report themselves empty are skipped; if AddCar throws,
            // the owners before it stay added and the base dialog shows the error.
            foreach (AutoOwner owner in owners)
                if (owner != null && !owner.IsEmpty)
                    CarOwnersRequester.AddCar(owner);
        }
    }
}
