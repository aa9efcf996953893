/*
 * Declares callbacks for detector data with a time zone byte and mask, for monitor cell changes,
 * and for camera alarms with a zone mask.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void ПолучилиДанныеДетектораHandler(Видеовход sender, byte timezone, byte[] mask);
    public delegate void СменаЯчейкиНаМонитореHandler(Видеовход sender, bool архив);
    public delegate void ТревогаНаКамереHandler(IВидеовход камера, uint маскаЗон, СобытиеКамеры событиеКамеры);
}
