/*
 * Callback signature taking the BuffersPool that raised it and one boolean flag.
 */
namespace Buffers {
    public delegate void ПоведениеПулаИзмененоHandler(BuffersPool sender, bool обменБуферовОстановлен);
}
