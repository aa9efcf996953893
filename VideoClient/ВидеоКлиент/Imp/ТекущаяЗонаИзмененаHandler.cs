/*
 * Declares callbacks for a detector pair's current-zone change and for a match-point change, which
 * carries the new index.
 */
namespace ВидеоКлиент.Imp
{
    public delegate void ТекущаяЗонаИзмененаHandler(ДваДетектораСЗонами sender);
    public delegate void ТекущаяТочкаСоответствияИзмененаHandler(ТочкиСоответствия sender, int индексТекущейТочки);
}
