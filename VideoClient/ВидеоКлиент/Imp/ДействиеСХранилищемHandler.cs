/*
 * Declares a callback that receives a Хранилище object.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void ДействиеСХранилищемHandler(Хранилище хранилище);
}
