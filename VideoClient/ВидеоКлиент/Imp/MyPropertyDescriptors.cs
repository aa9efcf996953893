/*
 * Security-policy object for a camera or sound whose only change from its base is the property
 * editor used for Настройка.
 */
using System.ComponentModel;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp
{
 public class ПолитикаБезопасностиОбъектаДляКамерыИлиЗвука : ПолитикаБезопасностиОбъектаДляНастройки
 {
  /// <summary>
  /// new hides the base property so this Editor attribute applies; both accessors pass straight to
  /// base.
  /// </summary>
  [Editor(typeof(ПолитикаБезопасностиДляКамерыИлиЗвука_НастройкаEditor),
                    typeof(System.Drawing.Design.UITypeEditor))]

  public new bool Настройка
  {
   get
   {
    return base.Настройка;
   }
   set
   {
    base.Настройка = value;
   }
  }
  #region Конструкторы

  public ПолитикаБезопасностиОбъектаДляКамерыИлиЗвука(IПолитикаБезопасностиОбъекта политика, IПолитикаБезопасностиОбъекта политикаСервера)
   : base(политика, политикаСервера)
  {
  }

  #endregion
 }
}
