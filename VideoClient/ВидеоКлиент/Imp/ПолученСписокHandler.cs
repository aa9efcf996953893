/*
 * Declares a callback that receives a non-generic ArrayList.
 */
using System.Collections;

namespace ВидеоКлиент.Imp
{
    public delegate void ПолученСписокHandler(ArrayList список);
}
