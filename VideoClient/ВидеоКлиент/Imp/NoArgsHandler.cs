/*
 * Declares a parameterless callback that returns nothing.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void NoArgsHandler();
}
