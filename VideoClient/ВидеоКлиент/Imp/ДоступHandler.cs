/*
 * Declares a callback that receives an IДоступ.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void ДоступHandler(IДоступ доступ);
}
