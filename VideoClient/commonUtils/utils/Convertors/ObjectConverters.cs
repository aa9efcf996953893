using System;
using System.ComponentModel;

namespace commonUtils
{
 /// <summary>
 /// порядок вывода данных в карточке пропертей
 /// </summary>
 [Serializable, AttributeUsageAttribute(AttributeTargets.Property | AttributeTargets.Field)]
 public class ПорядокAttribute : System.Attribute
 {
  private int порядок;
  public int Порядок
  {
   get { return порядок; }
  }

  public ПорядокAttribute(int порядок)
   : base()
  {
   this.порядок = порядок;
  }
 }
}

namespace ВидеоКлиент.utils.Convertors
{
 /// <summary>
 /// Определяет отображение в диалоге Properties текста,
 /// отображая "Живое название" вместо имени свойства.
 /// </summary>
 [Serializable, AttributeUsageAttribute(AttributeTargets.Property)]
 public class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
 { //custom attribute
  public DisplayNameAttribute(string Text)
   : base(Text)
  {
   _sText = Text;
  }

  private string _sText;

  public override string ToString()
  {
   return _sText;
  }
 }
}
