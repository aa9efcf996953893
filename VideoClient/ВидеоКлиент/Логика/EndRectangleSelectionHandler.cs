/*
 * Callback signature reporting a finished rectangle selection with its video cell and rectangle.
 */
using System.Drawing;
using Domination.VideoOutput;

namespace ВидеоКлиент.Логика
{
    public delegate void EndRectangleSelectionHandler(IVideoCell cell, Rectangle rect);
}
