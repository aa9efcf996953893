/*
 * Adds no rules of its own. Every right, the server's limit and the connect dependency come
 * unchanged from ПолитикаБезопасностиОбъектаДляНастройки, and the constructor passes both policies
 * on.
 */
using System.ComponentModel;
using System.Drawing.Design;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// The row of the server's I/O devices.
    /// </summary>
    public class ПолитикаБезопасностиОбъектаДляIODevices : ПолитикаБезопасностиОбъектаДляНастройки
    {
        public ПолитикаБезопасностиОбъектаДляIODevices(IПолитикаБезопасностиОбъекта политика, IПолитикаБезопасностиОбъекта политикаСервера)
            : base(политика, политикаСервера)
        {
        }
    }
}
