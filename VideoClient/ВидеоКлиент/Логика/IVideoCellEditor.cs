/*
 * Rectangle selection on video cells: start and end events report selections, FindCellFor locates
 * a camera's cell, DrawRectangle and ClearRectangle show or remove an outline, and
 * SetDetectorMatrixEditor attaches a detector editor.
 */
using System.Drawing;
using Domination.VideoOutput;
using ВидеоКлиент.Imp;

#pragma warning disable 1591

namespace ВидеоКлиент.Логика
{
    public interface IVideoCellEditor
    {
        event StartRectangleSelectionHandler StartRectangleSelection;
        event EndRectangleSelectionHandler EndRectangleSelection;

        IVideoCell FindCellFor(IPКамера камера);

        void DrawRectangle(IVideoCell ячейка, Rectangle rect);
        void ClearRectangle();

        void SetDetectorMatrixEditor(IМеханизмРедактированияДетекторов механизмРедактированияДетекторов);
    }
}
