/*
 * Editor control contract: a read-only ComboBoxText, set from a string array plus a previous
 * string.
 */
using System;

namespace Alrelin.BL.BaseControls.ListViews.EditorControls
{
    public interface IComboBoxEditorControl
    {
        String ComboBoxText { get; }
        void SetComboBoxText(String[] strings, String oldString);
    }
}
