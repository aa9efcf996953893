/*
 * Adds nothing to ПолитикаБезопасностиОбъектаДляКамерыИлиЗвука: the constructor hands the camera's
 * policy and its server's policy straight to the base, so the row behaves exactly as its base.
 */
using System.ComponentModel;
using System.Drawing.Design;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A camera's row of a user's policies.
    /// </summary>
    public class ПолитикаБезопасностиОбъектаДляКамеры : ПолитикаБезопасностиОбъектаДляКамерыИлиЗвука
    {
        public ПолитикаБезопасностиОбъектаДляКамеры(IПолитикаБезопасностиОбъекта политика, IПолитикаБезопасностиОбъекта политикаСервера)
            : base(политика, политикаСервера)
        {
        }
    }
}
