using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Alrelin.BL.BaseControls.ListViews.Editors
{
    /// <summary>
    /// класс атрибута для интеллектуального отображения в таблице.
    /// позволяет исскуственно менять текстовое представление устройства.
    /// например мы хотим на экране показать букву С, 
    /// а на какомто устройстве в коде кодирование страницы букв 
    /// какая-либо другя. 
    /// Чтобы сделать это делаем так
    /// string symbol = '?';
    /// [DisplayName("C")]
    /// public char Symbol = symbol;
    /// и результат в таблице будет не ? (это зависит от кодировки)
    /// а С.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    [Serializable]
    public class DisplayNameAttribute : Attribute
    {
        #region Arguments
        string _sText;
        #endregion
        #region Constructor
        /// <summary>
        /// Allowed only on properties. A file that imports both this namespace and
        /// System.ComponentModel must qualify the name to avoid ambiguity.
        /// </summary>
        public DisplayNameAttribute(string Text)
        {
            _sText = Text;
        }
        #endregion
        #region Overridden ToString()
        /// <summary>
        /// The display text is read only through ToString. A null argument makes it return null.
        /// </summary>
        public override string ToString()
        {
            return _sText;
        }
        #endregion
    }
}
